using System;

namespace Brivizo.Text
{
	/// <summary>
	/// The RegExp flags g, i and m.
	/// </summary>
	[Flags]
	public enum RegexFlags
	{
		None = 0,
		Global = 1,
		IgnoreCase = 2,
		Multiline = 4
	}
}
