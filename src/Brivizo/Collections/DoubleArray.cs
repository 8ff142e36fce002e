using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of 64-bit floating-point numbers (Float64Array).
	/// </summary>
	public class DoubleArray : TypedArray
	{
		private double[] data;

		public DoubleArray(int length)
		{
			data = new double[length];
		}

		public double this[int index]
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
				data = new double[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
