namespace Brivizo.Collections
{
	/// <summary>
	/// An array of 64-bit floating-point numbers (Float64Array).
	/// </summary>
	public class DoubleArray : TypedArray<double>
	{
		public DoubleArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
