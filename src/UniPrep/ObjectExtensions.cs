using System;
using System.Diagnostics.Contracts;
using System.Globalization;

namespace UniPrep
{
	/// <summary>
	/// Code inside namespace UniPrep finds this method before the System overloads, because
	/// extension lookup searches the innermost namespace first.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// or returns obj.ToString() if not IFormattable.
		/// </summary>
		public static string ToStringInvariant(this object obj)
		{
			if (obj is IFormattable formattable)
			{
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			}
			else
			{
				// A null obj throws here. The System version returns an empty string instead.
				return obj.ToString();
			}
		}
	}
}
