using System.Diagnostics.Contracts;
using System.Globalization;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace System
{
	public static partial class ObjectExtensions
	{
		/// <summary>
		/// Determines whether or not a reference is null.
		/// For value types this always returns false.
		/// </summary>
		/// <param name="value"></param>
		/// <typeparam name="T"></typeparam>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[InlineCode("ss.referenceEquals({value}, null)")]
		public static bool IsRefNull<T>(
			this T value
		) => ReferenceEquals(value, null);

		/// <summary>
		/// One instance per thread, created on first use through the property below.
		/// </summary>
		[ThreadStatic] private static IFormattableToString          _formattableToString;

		private static          IFormattableToString formattableToString => _formattableToString ??= new IFormattableToString();

		private class IFormattableToString : Brivizo.DotNet.UnboxedInterfaceCalls.InterfaceFunc<string, IFormatProvider, string>
		{
			private static readonly System.Type interfaceType = typeof(IFormattable);

			/// <summary>
			/// T is constrained to IFormattable, so for a struct T the ToString call on ref value
			/// needs no boxed copy.
			/// </summary>
			public static string Format<T>(ref T value, string format, IFormatProvider provider) where T : IFormattable
				=> value.ToString(format, provider);

			public override System.Type InterfaceType => interfaceType;

			/// <summary>
			/// GetMethod finds Format by name. Adding a second method named Format would make it
			/// throw AmbiguousMatchException.
			/// </summary>
			public override System.Reflection.MethodInfo RoutingMethod => typeof(IFormattableToString).GetMethod(nameof(Format));
		}

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format,
		/// or returns an empty string for a null reference.
		/// </summary>
		/// <typeparam name="T">This value cannot be nullable.</typeparam>
		public static string ToStringInvariant<T>(
			this T obj
		)
		{
			// Types with their own non-generic overload below, such as int or double, never reach
			// here: the non-generic overload wins a tie. A Nullable<T> with no value boxes to null
			// and returns an empty string.
			if (obj.IsRefNull())
				return string.Empty;

			if (obj is IFormattable)
			{
				if (TypeExtensions._IsValueType(typeof(T)))
				{
					// Value types are formatted through formattableToString rather than through
					// the IFormattable cast below.
					return formattableToString.GetDelegate<T>().Invoke(ref obj, null, CultureInfo.InvariantCulture);
				}
				// Covers T declared as System.Enum. The value prints through its own ToString,
				// which gives the constant's name.
				if (typeof(Enum).IsAssignableFrom(typeof(T)))
				{
					return obj.ToString();
				}
				else
				{
					// Reference types that implement IFormattable get a null format and the
					// invariant culture.
					return ((IFormattable)obj).ToString(null, CultureInfo.InvariantCulture);
				}
			}
			// Types that are not IFormattable use their own ToString, which may still depend on
			// the current culture.
			return obj.ToString();
		}

		/// <summary>
		/// Converts the value to a string using CultureInfo.InvariantCulture.
		/// </summary>
		public static string ToStringInvariant(this bool obj)
			=> obj.ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Returns the string unchanged.
		/// </summary>
		[Obsolete("This call is redundant")]
		public static string ToStringInvariant(this string obj)
			=> obj;

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if double is a value type.
		/// </summary>
		public static string ToStringInvariant(this double obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if float is a value type.
		/// </summary>
		public static string ToStringInvariant(this float obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if byte is a value type.
		/// </summary>
		public static string ToStringInvariant(this byte obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if short is a value type.
		/// </summary>
		public static string ToStringInvariant(this short obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if int is a value type.
		/// </summary>
		public static string ToStringInvariant(this int obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if sbyte is a value type.
		/// </summary>
		public static string ToStringInvariant(this sbyte obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if ushort is a value type.
		/// </summary>
		public static string ToStringInvariant(this ushort obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if uint is a value type.
		/// </summary>
		public static string ToStringInvariant(this uint obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if long is a value type.
		/// </summary>
		public static string ToStringInvariant(this long obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if ulong is a value type.
		/// </summary>
		public static string ToStringInvariant(this ulong obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if Guid is a value type.
		/// </summary>
		public static string ToStringInvariant(this Guid obj)
			=> obj.ToString((string)null, CultureInfo.InvariantCulture);

		/// <summary>
		/// Invokes the IFormattable.ToString method on the object
		/// with a CultureInfo.InvariantCulture and a null format
		/// if it is of an IFormattable type.
		/// </summary>
		public static string ToStringInvariant(this object obj)
		{
			// Picked only when the argument's static type is object. For any other type, the
			// generic overload is an exact match and wins.
			if (obj == null)
				return string.Empty;

			if (obj is IFormattable formattable)
			{
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			}
			else
			{
				return obj.ToString();
			}
		}

		/// <summary>
		/// Determines if an object is JavaScript null or 
		/// C# Nullable Type whose <see cref="Nullable{T}.HasValue"/> is false.
		/// </summary>
		[InlineCode("({obj} == null)")]
		public static bool IsCoercedNull(
			this object obj
		) => obj == null;
	}
}
