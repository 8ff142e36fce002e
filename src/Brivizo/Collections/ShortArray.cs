using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of signed 16-bit integers (Int16Array).
	/// </summary>
	public class ShortArray : TypedArray
	{
		private short[] data;

		public ShortArray(int length)
		{
			data = new short[length];
		}

		public short this[int index]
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
				data = new short[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
