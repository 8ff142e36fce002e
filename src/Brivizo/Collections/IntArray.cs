namespace Brivizo.Collections
{
	/// <summary>
	/// An array of signed 32-bit integers (Int32Array).
	/// </summary>
	public class IntArray : TypedArray<int>
	{
		public IntArray(int length) : base(length)
		{
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
