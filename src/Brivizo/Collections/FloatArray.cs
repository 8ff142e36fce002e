using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of 32-bit floating-point numbers (Float32Array).
	/// </summary>
	public class FloatArray : TypedArray
	{
		private float[] data;

		public FloatArray(int length)
		{
			data = new float[length];
		}

		public float this[int index]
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
				data = new float[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
