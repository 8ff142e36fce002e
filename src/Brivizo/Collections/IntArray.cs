using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of signed 32-bit integers (Int32Array).
	/// </summary>
	public class IntArray : TypedArray
	{
		private int[] data;

		public IntArray(int length)
		{
			data = new int[length];
		}

		public int this[int index]
		{
			get { return data[index]; }
			set { data[index] = value; }
		}

		public override int Length => data.Length;

		public override object UnderlyingObject => data;

		public override object GetValue(int index)
		{
			return data[index];
		}

		public override void Resize(int length, bool keepValues)
		{
			if (keepValues)
				Array.Resize(ref data, length);
			else
				data = new int[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
