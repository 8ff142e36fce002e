using System;

namespace Brivizo.Text
{
	/// <summary>
	/// Type of a markup tag, written as the char after Markup.StartChar. The low three bits are the
	/// font styles, Color and Size carry a payload, and Reset turns the tag into a reset of the
	/// states it names.
	/// </summary>
	[Flags]
	public enum MarkupType : ushort
	{
		None = 0,
		ResetAll = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = Bold | Italic,
		Underline = 4,
		BoldUnderline = Bold | Underline,
		ItalicUnderline = Italic | Underline,
		BoldItalicUnderline = Bold | Italic | Underline,
		Color = 8,
		Size = 16,
		Reset = 64
	}
}
