using System;

namespace Brivizo
{
	/// <summary>
	/// The kinds of value a JsonValue validation can expect. Each is one bit, so several can be
	/// combined with | and a value passes when it matches any of them. NullOrUndefined is the
	/// union of Null and Undefined, so it also accepts a missing key or index.
	/// </summary>
	[Flags]
	public enum JsonType
	{
		Undefined = 1 << 0,
		Null = 1 << 1,
		NullOrUndefined = Null | Undefined,
		Bool = 1 << 2,
		Falsy = 1 << 3,
		Truthy = 1 << 4,
		String = 1 << 5,
		Array = 1 << 6,
		Object = 1 << 7,
		Value = 1 << 8,
		TypedArray = 1 << 9,
		Byte = 1 << 10,
		SByte = 1 << 11,
		Short = 1 << 12,
		UShort = 1 << 13,
		Int = 1 << 14,
		UInt = 1 << 15,
		Long = 1 << 16,
		ULong = 1 << 17,
		Float = 1 << 18,
		Double = 1 << 19,
		UInt8Array = 1 << 20,
		Int16Array = 1 << 21,
		Int32Array = 1 << 22,
		Int64Array = 1 << 23,
		Float32Array = 1 << 24,
		Float64Array = 1 << 25,
	}
}
