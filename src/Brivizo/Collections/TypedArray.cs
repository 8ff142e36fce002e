using System;
using System.Collections;
using System.Collections.Generic;

namespace Brivizo.Collections
{
	/// <summary>
	/// A fixed-length array of one numeric element type, named after the JavaScript typed arrays.
	/// Enumerating it yields each element as a JsonValue.
	/// </summary>
	public abstract class TypedArray : IEnumerable<JsonValue>
	{
		/// <summary>
		/// The number of elements.
		/// </summary>
		public abstract int Length { get; }

		/// <summary>
		/// The array of the element type that holds the values (for example a byte[] for a
		/// ByteArray). It is the live storage, not a copy.
		/// </summary>
		public abstract object UnderlyingObject { get; }

		/// <summary>
		/// Gets the element at the index, boxed as its element type.
		/// </summary>
		public abstract object GetValue(int index);

		/// <summary>
		/// Changes the length. With keepValues the elements that still fit are kept; otherwise
		/// every element starts at zero.
		/// </summary>
		public abstract void Resize(int length, bool keepValues);

		internal abstract JsonValue GetJsonValue(int index);

		public IEnumerator<JsonValue> GetEnumerator()
		{
			for (int i = 0; i < Length; i++)
				yield return GetJsonValue(i);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// The typed arrays' shared storage: a real array of the element type.
	/// </summary>
	public abstract class TypedArray<T> : TypedArray where T : struct
	{
		protected T[] data;

		protected TypedArray(int length)
		{
			data = new T[length];
		}

		public T this[int index]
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
				data = new T[length];
		}
	}
}
