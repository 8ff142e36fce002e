using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of unsigned 8-bit integers (Uint8Array).
	/// </summary>
	public class ByteArray : TypedArray
	{
		private byte[] data;

		public ByteArray(int length)
		{
			data = new byte[length];
		}

		public byte this[int index]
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
				data = new byte[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
