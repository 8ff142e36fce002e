using System.Diagnostics.Contracts;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace System
{
	/// <summary>
	/// Additional static helper methods for System.Enum.
	/// </summary>
	public static partial class EnumExtensions
	{
		/// <summary>
		/// Gets an array of the names of the constants in a specified enumeration.
		/// 
		/// This implementation is an optimized version for JavaScript.
		/// </summary>
		/// <param name="enumType">
		/// An enumeration type.
		/// </param>
		[InlineCode("Object.keys({enumType}.prototype)")]
		public static string[] GetNames(this Type enumType)
		{
			// Throws ArgumentNullException for null and ArgumentException when enumType is not an
			// enum type.
			return Enum.GetNames(enumType);
		}

		/// <summary>
		/// Gives the constant's name, or the number as text when no constant has that value.
		/// Combined [Flags] values give a comma-separated list.
		/// </summary>
		public static string GetName<T>(
			this Enum val
		) => val.ToString();

		public static int ToInt32(this Enum val)
		{
			// Converts the underlying value. Throws OverflowException when it does not fit in an
			// int, e.g. a uint-backed value above int.MaxValue.
			return Convert.ToInt32(value: val, provider: CultureInfo.InvariantCulture);
		}
	}
}
