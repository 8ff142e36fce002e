namespace Brivizo.Collections
{
	/// <summary>
	/// An array of 32-bit floating-point numbers (Float32Array).
	/// </summary>
	public class FloatArray : TypedArray<float>
	{
		public FloatArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
