/*
 * JsonValue gets two typed views here. JArray builds it over a list, typed array or binary data
 * and enumerates its Values, while JObject builds it over a string-keyed dictionary and enumerates
 * its pairs. Both check the backing store first and throw JsonIndexException when it is the wrong
 * kind.
 */
using System.Collections;
using System.Collections.Generic;

namespace Brivizo
{
	public class JArray : JsonValue, IEnumerable<JsonValue>
	{
		public JArray() : base(new FlexibleList<JsonValue>())
		{}

		public JArray(FlexibleList<JsonValue> values) : base(values)
		{}

		public JArray(Collections.TypedArray array) : base(array)
		{}

		public JArray(BinaryData binary) : base(binary)
		{}

		public IEnumerator<JsonValue> GetEnumerator()
		{
			if (!IsArray)
				throw new JsonIndexException("Cannot enumerate JArray: Value was not an array.");

			return Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class JObject : JsonValue, IEnumerable<KeyValuePair<string, JsonValue>>
	{
		public JObject() : base(new ReflectableDict<string, JsonValue>())
		{}

		public JObject(ReflectableDict<string, JsonValue> dict) : base(dict)
		{}

		public JObject(Dictionary<string, JsonValue> dict) : base(dict)
		{}

		/// <summary>
		/// Hides the base GetEnumerator with one that yields key/value pairs.
		/// </summary>
		public new IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
		{
			if (!(objRef is ReflectableDict<string, JsonValue> dict))
				throw new JsonIndexException("Cannot enumerate JObject: Value was not a dictionary.");

			return dict.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
