namespace Brivizo
{
	/// <summary>
	/// The kind of array a JsonValue holds: Any for a plain JSON array, one of the element types
	/// for a typed array, and NotAnArray (negative) for anything else.
	/// </summary>
	public enum JArrayType
	{
		NotAnArray = -1,
		Any = 0,
		UInt8 = 1,
		Int8 = 2,
		Int16 = 3,
		Int32 = 4,
		Float32 = 5,
		Float64 = 6,
	}
}
