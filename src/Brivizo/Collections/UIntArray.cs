using System;

namespace Brivizo.Collections
{
	/// <summary>
	/// An array of unsigned 32-bit integers (Uint32Array).
	/// </summary>
	public class UIntArray : TypedArray
	{
		private uint[] data;

		public UIntArray(int length)
		{
			data = new uint[length];
		}

		public uint this[int index]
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
				data = new uint[length];
		}

		internal override JsonValue GetJsonValue(int index)
		{
			return new JsonValue(data[index]);
		}
	}
}
