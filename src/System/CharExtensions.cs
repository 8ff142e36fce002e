using System.Globalization;

namespace System
{
	public static partial class CharExtensions
	{
		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format.
		/// </summary>
		public static string ToStringInvariant(this char c)
		{
			// A char's text is the same in every culture. This overload exists so char calls do
			// not go through the generic ToStringInvariant<T>.
			return c.ToString(CultureInfo.InvariantCulture);
		}
	}
}
