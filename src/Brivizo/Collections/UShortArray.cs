using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of unsigned 16-bit integers (Uint16Array).
	/// </summary>
	public class UShortArray : TypedArray
	{
		private ushort[] data;

		public UShortArray(int length)
		{
			data = new ushort[length];
		}

		public ushort this[int index]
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
				data = new ushort[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
