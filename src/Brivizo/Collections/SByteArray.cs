using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of signed 8-bit integers (Int8Array).
	/// </summary>
	public class SByteArray : TypedArray
	{
		private sbyte[] data;

		public SByteArray(int length)
		{
			data = new sbyte[length];
		}

		public sbyte this[int index]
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
				data = new sbyte[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
