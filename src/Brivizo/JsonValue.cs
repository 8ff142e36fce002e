using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo.Collections;
using Brivizo.Serialization.Streaming;

namespace Brivizo {
/// <summary>represents a JSON value. all rules of JSON are followed</summary>
/// <remarks>indices are only allow on arrays, typed arrays, and strings. keys are only allowed on objects.</remarks>
[System.Diagnostics.DebuggerDisplay("{Debugify()}")]
public class JsonValue : IJsonStreamWriter, IConvertible, IEquatable<JsonValue>
{
	// highest safe integer number (2^53)
	public const long DblMaxSafeInt = 9007199254740992;
	// lowest safe integer number (-2^53 + 1)
	public const long DblMinSafeInt = -9007199254740991;
	/// <summary>
	/// Encodes the scalar kind in one double: NaN means JSON null, +Infinity means true, -Infinity
	/// means false, and any finite value is a number. The numeric constructors reject NaN and
	/// infinity for this reason, so a number can never be mistaken for null or a bool.
	/// </summary>
	protected readonly double structVal;
	/// <summary>
	/// Holds the string, object dictionary, list or typed array. When it is set, structVal is
	/// normally 0, so IsNull and IsBool stay false. Every type check must test objRef before it
	/// trusts structVal.
	/// </summary>
	protected readonly object objRef;
	/// <summary>
	/// This map is keyed by the exact runtime type. TryConvertValue maps every enum to the
	/// typeof(Enum) entry. Any other type that is missing here makes ConvertValue fail, or throw
	/// when throwOnFail is set. The map is public and static, so entries added to it apply
	/// process-wide.
	/// </summary>
	public static Dictionary<Type,Func<object,object>> ConversionMap = new Dictionary<Type,Func<object,object>>{
		// primary
		{typeof(Double),v=>v},
		{typeof(Double?),v=>(Double?)v},
		// could convert these
		{typeof(Single),v=>(double)(Single)v},
		{typeof(Single?),v=>(double?)(Single?)v},
		{typeof(Byte),v=>(double)(Byte)v},
		{typeof(Byte?),v=>(double?)(Byte?)v},
		{typeof(SByte),v=>(double)(SByte)v},
		{typeof(SByte?),v=>(double?)(SByte?)v},
		{typeof(Int16),v=>(double)(Int16)v},
		{typeof(Int16?),v=>(double?)(Int16?)v},
		{typeof(UInt16),v=>(double)(UInt16)v},
		{typeof(UInt16?),v=>(double?)(UInt16?)v},
		{typeof(Int32),v=>(double)(Int32)v},
		{typeof(Int32?),v=>(double?)(Int32?)v},
		{typeof(UInt32),v=>(double)(UInt32)v},
		{typeof(UInt32?),v=>(double?)(UInt32?)v},
		{typeof(Int64),v=>(double)(Int64)v},
		{typeof(Int64?),v=>(double?)(Int64?)v},
		{typeof(UInt64),v=>(double)(UInt64)v},
		{typeof(UInt64?),v=>(double?)(UInt64?)v},
		// more primary types
		{typeof(Boolean),v=>v},
		{typeof(Boolean?),v=>(Boolean?)v},
		{typeof(String),v=>v},
		{typeof(Fix53),v=>(double)(Fix53)v},
		{typeof(Fix53?),v=>(double?)(Fix53?)v},
		// can convert these too
		{typeof(Enum),v=>(double?)((Enum)v)?.ToInt32()}
	};
	/// <summary>maximum possible value of all JsonType values that don't represent a .NET type</summary>
	private static int maxJsonTypeVal = (int)EnumHelper.GetValues<JsonType>().Max();

	#region Properties

	/// <summary>create a new json object</summary>
	/// <example>var v1 = JsonValue.Dict;</example>
	public static JObject Dict => new JObject();
	/// <summary>create a new json array</summary>
	/// <example>var v1 = JsonValue.List;</example>
	public static JArray List => new JArray();
	/// <summary>
	/// This is a shared instance built from a null object, so structVal is NaN. Code must not
	/// assume that Null is a fresh allocation for each use.
	/// </summary>
	private static readonly JsonValue _null = new JsonValue(null, convertValue:false);
	public static JsonValue Null => _null;
	/// <summary>
	/// A new instance is made on every access, so compare with == or Equals and not with reference
	/// equality.
	/// </summary>
	public static JsonValue True => new JsonValue(true);
	public static JsonValue False => new JsonValue(false);
	/// <summary>
	/// This is a global switch read by Debugify. When it is true, the debugger display keeps only
	/// the first and last 20 entries of large containers.
	/// </summary>
	public static bool TruncateDebugView = true;

	#endregion

	#region Creation Methods

	#region from reader
	/// <summary>creates a new JsonValue from a JsonReader based on its current type</summary>
	public static JsonValue FromReader(IJsonReader reader) {
		// Each case consumes the current token. Nested values recurse, which leaves the reader
		// positioned after this value.
		switch(reader.CurrentType) {
			case JsonValueType.ObjectOpen: {
				JObject o = new JObject();
				// ReadObject yields each key, and the value for that key is read here by the
				// recursive call. JObject.Add is given a new key per entry, and duplicate keys in
				// the input go through Add as they come.
				foreach(var kvp in reader.ReadObject()) {
					o.Add(kvp.Key, FromReader(reader));
				}
				return o;
			}
			case JsonValueType.ArrayOpen: {
				JArray a = new JArray();
				// The yielded token type is not used. FromReader reads CurrentType itself for each
				// item.
				foreach(var type in reader.ReadArray()) {
					a.Add(FromReader(reader));
				}
				return a;
			}
			case JsonValueType.True: return new JsonValue(reader.ReadBool(true));
			// ReadBool returns false here, so the true and false cases can share the same call.
			case JsonValueType.False: return new JsonValue(reader.ReadBool(true));
			case JsonValueType.Null: {
				reader.ReadNull(true);
				return JsonValue.Null;
			}
			case JsonValueType.Number: return new JsonValue(reader.ReadNumber(true));
			case JsonValueType.String: return new JsonValue(reader.ReadString(true));
			// Any other token, such as a closing bracket or an end of input, is rejected.
			default: throw new StreamingJsonTempException();
		}
	}
	#endregion

	#region from value
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(double value) {
		// NaN and infinity are reserved for null and for the two bools, so they cannot be stored
		// as numbers.
		if(Double.IsNaN(value) || Double.IsInfinity(value)) {
			throw new ArgumentOutOfRangeException("value", "Json numeric value must not be NaN or infinity");
		}
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(float value) {
		// The float is widened to double first, so a float NaN or infinity hits the same reserved
		// values.
		if(Double.IsNaN(value) || Double.IsInfinity(value)) {
			throw new ArgumentOutOfRangeException("value", "Json numeric value must not be NaN or infinity");
		}
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(byte value) {
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(sbyte value) {
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(short value) {
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(ushort value) {
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(int value) {
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(uint value) {
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(long value) {
		// Only integers in [-(2^53-1), 2^53] are accepted, because beyond that range a double no
		// longer keeps every integer exactly. For example, 2^53+1 would be stored as 2^53.
		if(value > DblMaxSafeInt || value < DblMinSafeInt) {
			throw new ArgumentOutOfRangeException("value", "Json numeric value can only hold 53 bits of integer values");
		}
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(ulong value) {
		// ulong has no negative side, so only the upper bound of 2^53 needs checking.
		if(value > DblMaxSafeInt) {
			throw new ArgumentOutOfRangeException("value", "Json numeric value can only hold 53 bits of integer values");
		}
		structVal = value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(Fix53 value) {
		// The value converts through Fix53's explicit double cast without a NaN or range check.
		structVal = (double)value;
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public JsonValue(bool value) {
		// The bool is encoded as an infinity. A test for IsDouble excludes it because IsBool is
		// checked first.
		structVal = value ? Double.PositiveInfinity : Double.NegativeInfinity;
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(string value) {
		// A null string produces JSON null (NaN). A non-null string leaves structVal at 0.
		objRef = value;
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a value type</summary>
	public static JsonValue FromEnum<T>(T e) where T:Enum => new JsonValue(e.ToInt32());
	/// <summary>creates a new JsonValue from a value type</summary>
	[Obsolete("Use JsonValue.FromEnum to avoid allocations")]
	public JsonValue(Enum value) {
		if(value != null) {
			structVal = value.ToInt32();
		} else {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(FlexibleList<JsonValue> value) {
		objRef = value;
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(ReflectableDict<string,JsonValue> value) {
		objRef = value;
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(ReflectableList<JsonValue> value) {
		// The list is stored through FlexibleList's conversion from ReflectableList. A null input
		// produces JSON null.
		if(value != null) {
			objRef = (FlexibleList<JsonValue>)value;
		}
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(Dictionary<string,JsonValue> value) {
		if(value != null) {
			// The Dictionary is wrapped in a ReflectableDict rather than stored directly, because
			// every object check tests for ReflectableDict.
			objRef = new ReflectableDict<string,JsonValue>(value);
		}
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(List<JsonValue> value) {
		if(value != null) {
			// The conversion operator to FlexibleList is applied to the List.
			objRef = (FlexibleList<JsonValue>)value;
		}
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(TypedArray array) {
		if(array != null) {
			objRef = array;
			// ArrayType reads objRef, so objRef must be assigned first. Only the six types mapped
			// in ArrayType yield a non-negative value. Any other TypedArray, such as UShortArray
			// or UIntArray, throws.
			if((int)ArrayType < 0) {
				throw new JsonTypeConversionException("Only ByteArray, SByteArray, ShortArray, IntArray, FloatArray, and DoubleArray are valid TypedArrays for conversion to a JsonValue.");
			}
		}
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(BinaryData binary) {
		if(binary != null) {
			// Binary data is kept as its underlying ByteArray, so it serialises as a byte-typed
			// array.
			objRef = (ByteArray)binary;
		}
		if(objRef.IsRefNull()) {
			structVal = Double.NaN;
		}
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	public JsonValue(JsonValue value) {
		// This is a shallow copy: a container is shared between both values, and mutations through
		// one are seen by the other. A null argument throws.
		structVal = value.structVal;
		objRef = value.objRef;
	}
	/// <summary>creates a new JsonValue from a reference type</summary>
	[Obsolete("Allocates, use ToJson before passing")]
	public JsonValue(IMappable value) {
		// A null mappable gives JSON null, as the other reference-type constructors do.
		if(value != null) {
			JsonValue json = value.ToJson();
			structVal = json.structVal;
			objRef = json.objRef;
		} else {
			structVal = Double.NaN;
		}
	}
	#endregion

	#region from object
	/// <summary>converts an object to a new JsonValue using defined conversions and performs no type checking</summary>
	[Obsolete("Allocates")]
	public JsonValue(object value) : this(value, true) {
	}
	/// <summary>converts an object to a new JsonValue, with conversions if specified while performing no length checking</summary>
	[Obsolete("Allocates")]
	public JsonValue(object value, bool convertValue) {
		// Both fields are set explicitly because every path must assign the readonly fields before
		// returning.
		if(value == null) {
			structVal = Double.NaN;
			objRef = null;
			return;
		}
		// has to check the input type close to the end, because checking types takes time
		// and most of the types will be primitives or predefined const types like JObject/JArray
		if(!convertValue) {
			// NaN and infinity fail this test and fall through to objRef = value. They are then
			// kept as a boxed object, not as null or a bool.
			if(value is double df && !Double.IsInfinity(df) && !Double.IsNaN(df)) {
				structVal = new JsonValue(df).structVal;
				return;
			}
			if(value is float f) {
				structVal = new JsonValue(f).structVal;
				return;
			}
			if(value is byte b) {
				structVal = new JsonValue(b).structVal;
				return;
			}
			if(value is short s) {
				structVal = new JsonValue(s).structVal;
				return;
			}
			if(value is int i) {
				structVal = new JsonValue(i).structVal;
				return;
			}
			if(value is long l) {
				structVal = new JsonValue(l).structVal;
				return;
			}
			if(value is sbyte sb) {
				structVal = new JsonValue(sb).structVal;
				return;
			}
			if(value is ushort us) {
				structVal = new JsonValue(us).structVal;
				return;
			}
			if(value is uint ui) {
				structVal = new JsonValue(ui).structVal;
				return;
			}
			if(value is ulong ul) {
				structVal = new JsonValue(ul).structVal;
				return;
			}
			if(value is bool bo) {
				structVal = new JsonValue(bo).structVal;
				return;
			}
			// Without conversion, any other object is wrapped as is, including strings and
			// containers. structVal stays 0.
			objRef = value;
			return;
		}
		// if the value is a dict/list, store it as an object/array
		{ if(value is Dictionary<string,JsonValue> dict) {
			objRef = new ReflectableDict<string,JsonValue>(dict);
			return;
		} }
		{ if(value is ReflectableDict<string,JsonValue> rdict) {
			objRef = rdict;
			return;
		} }
		{ if(value is FlexibleList<JsonValue> list) {
			objRef = list;
			return;
		} }
		// if the value is a binary data convert it to its underlying array
		{ if(value is BinaryData binary) {
			objRef = (ByteArray)binary;
			return;
		} }
		// if the value is a typed array, convert it to an equivalent wrapper
		{ if(value is TypedArray typed) {
			objRef = typed;
			// The same rule as the TypedArray constructor applies: objRef must be set before
			// ArrayType can inspect it.
			if((int)ArrayType < 0) {
				throw new JsonTypeConversionException("Only ByteArray, SByteArray, ShortArray, IntArray, FloatArray, and DoubleArray are valid TypedArrays for conversion to a JsonValue.");
			}
			return;
		} }
		// if the value is a json value, do a copy
		{ if(value is JsonValue other) {
			structVal = other.structVal;
			objRef = other.objRef;
			return;
		} }
		// if a mappable, just convert the value to json
		{ if(value is IMappable mappable) {
			JsonValue json = mappable.ToJson();
			structVal = json.structVal;
			objRef = json.objRef;
			return;
		} }
		// convert the rest of the values
		object obj = ConvertValue(value, throwOnFail:true);
		// if the value is primitive, then extract the value, otherwise just wrap the object
		if(obj is double d1 && !Double.IsInfinity(d1) && !Double.IsNaN(d1)) {
			structVal = new JsonValue(d1).structVal;
			return;
		}
		if(obj is float f1) {
			structVal = new JsonValue(f1).structVal;
			return;
		}
		if(obj is byte b1) {
			structVal = new JsonValue(b1).structVal;
			return;
		}
		if(obj is short s1) {
			structVal = new JsonValue(s1).structVal;
			return;
		}
		if(obj is int i1) {
			structVal = new JsonValue(i1).structVal;
			return;
		}
		if(obj is long l1) {
			structVal = new JsonValue(l1).structVal;
			return;
		}
		if(obj is sbyte sb1) {
			structVal = new JsonValue(sb1).structVal;
			return;
		}
		if(obj is ushort us1) {
			structVal = new JsonValue(us1).structVal;
			return;
		}
		if(obj is uint ui1) {
			structVal = new JsonValue(ui1).structVal;
			return;
		}
		if(obj is ulong ul1) {
			structVal = new JsonValue(ul1).structVal;
			return;
		}
		if(obj is bool bool1) {
			structVal = new JsonValue(bool1).structVal;
			return;
		}
		// A string, or a boxed null from a nullable entry, lands here. A null obj leaves objRef
		// null with structVal 0, which makes the number 0 rather than JSON null.
		objRef = obj;
		structVal = 0;
	}
	#endregion

	/// <summary>creates a new mappable instance of the given type and fills it from a json value</summary>
	public static T Create<T>(JsonValue json) where T : IMappable, IMappable<T> => (T)((IMappable)Activator.CreateInstance(typeof(T))).ObjectFromJson(json);
	#endregion

	#region Assorted Public Methods
	/// <summary>gets the object in a json object using a key</summary>
	/// <returns>the value at the key</returns>
	/// <example>var v1 = v["key"];</example>
	public JsonValue Get(string key, bool safe = true) {
		// A missing key returns the shared Null when safe is true and throws when it is false. The
		// string indexer always passes false.
		if(key == null) {
			throw new ArgumentNullException("key", "Could not get index json value: key cannot be null.");
		}
		if(objRef is ReflectableDict<string,JsonValue> dict) {
			if(dict.TryGetValue(key, out JsonValue value)) {
				return value;
			}
			if(!safe) {
				throw new KeyNotFoundException($"Key '{key}' not found in JsonValue.");
			}
			return JsonValue.Null;
		}
		// The error message separates null from any other non-object value, including arrays and
		// strings.
		if(IsNull) {
			throw new JsonIndexException($"Could not get index null json value for key '{key}'.");
		} else {
			throw new JsonIndexException($"Could not get index struct json value for key '{key}'.");
		}
	}
	/// <summary>gets the item in a json array or string using an index. a string is returned if the index was a string</summary>
	/// <returns>the value at the index</returns>
	/// <example>var v1 = v[3];</example>
	public JsonValue Get(int index, bool safe = true) {
		// A hole or an out-of-range index returns Null when safe is true. FlexibleList.TryGetValue
		// decides what counts as missing.
		if(objRef is FlexibleList<JsonValue> list) {
			if(list.TryGetValue(index, out JsonValue value)) {
				return value;
			} else if(!safe) {
				throw new KeyNotFoundException($"Index '{index.ToStringInvariant()}' not found in JsonValue.");
			}
			return JsonValue.Null;
		}
		if(objRef is TypedArray typed) {
			// The range check is done before the typed casts so that the typed indexers below are
			// never called out of range.
			if(index < 0 || index >= typed.Length) {
				if(safe) {
					return JsonValue.Null;
				}
				throw new KeyNotFoundException($"Index '{index.ToStringInvariant()}' not found in JsonValue.");
			}
			// Each element is wrapped through its exact numeric constructor. Single and double
			// elements are rejected if they are NaN or infinity.
			if(objRef is ByteArray bytes) {
				return new JsonValue(bytes[index]);
			}
			if(objRef is SByteArray sbytes) {
				return new JsonValue(sbytes[index]);
			}
			if(objRef is UShortArray ushorts) {
				return new JsonValue(ushorts[index]);
			}
			if(objRef is ShortArray shorts) {
				return new JsonValue(shorts[index]);
			}
			if(objRef is UIntArray uints) {
				return new JsonValue(uints[index]);
			}
			if(objRef is IntArray ints) {
				return new JsonValue(ints[index]);
			}
			if(objRef is FloatArray floats) {
				return new JsonValue(floats[index]);
			}
			if(objRef is DoubleArray doubles) {
				return new JsonValue(doubles[index]);
			}
			// The fallback goes through the object constructor with conversion. The boxed element
			// type must be in ConversionMap, or this throws.
			return new JsonValue(typed.GetValue(index));
		}
		if(IsNull) {
			throw new JsonIndexException($"Could not get index null json value for index '{index}'.");
		} else {
			throw new JsonIndexException($"Could not get index struct json value for index '{index}'.");
		}
	}
	/// <summary>sets an object in a json object using a key</summary>
	/// <example><code>
	/// var v1 = JsonValue.Dict;
	/// v1.Set("key",7);
	/// </code></example>
	[Obsolete("Allocates")]
	public void Set(string key, object value) {
		// The null key check comes first, so a null key throws ArgumentNullException even when the
		// value is not an object.
		if(key == null) {
			throw new ArgumentNullException("key", "Could not set index json value: key cannot be null.");
		}
		if(objRef is ReflectableDict<string,JsonValue>) {
			try {
				// A JsonValue argument is stored by reference, not copied, and other values are
				// wrapped. The indexer turns a null result into Null.
				this[key] = value is JsonValue json ? json : new JsonValue(value);
			} catch(JsonTypeConversionException ex) {
				throw new JsonIndexException($"Could not set index json value for key '{key}'. {ex.Message}", ex);
			}
		} else {
			if(IsNull) {
				throw new JsonIndexException($"Could not set index null json value for key '{key}'.");
			} else {
				throw new JsonIndexException($"Could not set index struct json value for key '{key}'.");
			}
		}
	}
	/// <summary>sets an item in a json array using an index</summary>
	/// <example><code>
	/// var v1 = JsonValue.List;
	/// v1.Set(0,7);
	/// </code></example>
	[Obsolete("Allocates")]
	public void Set(int index, object value) {
		// Setting an index past the end depends on FlexibleList's indexer. Add relies on writing
		// at Count.
		if(objRef is FlexibleList<JsonValue>) {
			try {
				this[index] = value is JsonValue json ? json : new JsonValue(value);
			} catch(JsonTypeConversionException ex) {
				throw new JsonIndexException($"Could not set index json value for index '{index}'. {ex.Message}", ex);
			}
		} else {
			// Typed arrays are read-only through this API and are rejected before the null or
			// struct message.
			if(objRef is TypedArray) {
				throw new JsonIndexException($"Cannot set index on TypedArray json value.");
			}
			if(IsNull) {
				throw new JsonIndexException($"Could not set index null json value for index '{index}'.");
			} else {
				throw new JsonIndexException($"Could not set index struct json value for index '{index}'.");
			}
		}
	}
	/// <summary>assigns a new json value to the next position in a json array</summary>
	/// <example><code>
	/// var v1 = JsonValue.List;
	/// v1.Add(7);
	/// </code></example>
	[Obsolete("Allocates")]
	public void Add(object value) {
		// This appends at index Count. Count throws on anything that is not a container, so Add on
		// a scalar fails there first.
		Set(Count, value);
	}
	/// <summary>adds a json value to a key in a json object, throws if a key with that name is already preset</summary>
	/// <example><code>
	/// var v1 = JsonValue.Dict;
	/// v1.Add("key",7);
	/// </code></example>
	[Obsolete("Allocates")]
	public void Add(string key, object value) {
		if(key == null) {
			throw new ArgumentNullException("key", "Could not add index json value: key cannot be null.");
		}
		// The duplicate check is only possible on objects. For a non-object, Set raises the type
		// error.
		if(objRef is ReflectableDict<string,JsonValue> && (objRef as ReflectableDict<string,JsonValue>).ContainsKey(key)) {
			throw new JsonIndexException($"Could not add index json value for key '{key}': duplicate key detected.");
		}
		Set(key, value);
	}
	/// <summary>removes a json value from a json object based on its key name</summary>
	public bool Remove(string key) {
		if(key == null) {
			throw new ArgumentNullException("key", "Could not remove index json value: key cannot be null.");
		}
		if(objRef is ReflectableDict<string,JsonValue>) {
			// Returns false when the key is absent; it does not throw.
			return (objRef as ReflectableDict<string,JsonValue>).Remove(key);
		} else {
			if(IsNull) {
				throw new JsonIndexException($"Could not remove index null json value for key '{key}'.");
			} else {
				throw new JsonIndexException($"Could not remove index struct json value for key '{key}'.");
			}
		}
	}
	/// <summary>removes a json value from a json array based on its index</summary>
	public void RemoveAt(int index) {
		// The index range behaviour comes from FlexibleList.RemoveAt.
		if(objRef is FlexibleList<JsonValue>) {
			(objRef as FlexibleList<JsonValue>).RemoveAt(index);
		} else {
			if(objRef is TypedArray) {
				throw new JsonIndexException($"Cannot remove index on TypedArray json value.");
			}
			if(IsNull) {
				throw new JsonIndexException($"Could not remove index null json value for index '{index}'.");
			} else {
				throw new JsonIndexException($"Could not remove index struct json value for index '{index}'.");
			}
		}
	}
	/// <summary>clears an object, array, or typed array</summary>
	public void Clear() {
		// Clear does nothing on scalars and null; it does not throw. Typed arrays are resized to 0
		// elements.
		if(objRef is ReflectableDict<string,JsonValue>) {
			(objRef as ReflectableDict<string,JsonValue>).Clear();
		} else if(objRef is FlexibleList<JsonValue>) {
			(objRef as FlexibleList<JsonValue>).Clear();
		} else if(objRef is TypedArray) {
			(objRef as TypedArray).Resize(0, false);
		}
	}
	/// <summary>gets the number of accessible items in an object, array, or typed array</summary>
	/// <returns>the number of items</returns>
	/// <example>var itemCount = v.Count;</example>
	public int Count {
		// For typed arrays, Count reports Length. Scalars and null throw instead of returning 0.
		get {
			if(objRef is ReflectableDict<string,JsonValue>) {
				return (objRef as ReflectableDict<string,JsonValue>).Count;
			}
			if(objRef is FlexibleList<JsonValue>) {
				return (objRef as FlexibleList<JsonValue>).Count;
			}
			if(objRef is TypedArray) {
				return (objRef as TypedArray).Length;
			}
			if(IsNull) {
				throw new JsonIndexException($"Could not get count for null json value.");
			} else {
				throw new JsonIndexException($"Could not get count for struct json value.");
			}
		}
	}
	/// <summary>gets whether or not a json value is not null</summary>
	/// <returns>true if the value is not null, false if null</returns>
	/// <example>var hasValue = v.HasValue;</example>
	public bool HasValue => !IsNull;
	/// <summary>gets whether or not the json value has a key in an object</summary>
	/// <returns>true if the object has the specified key</returns>
	/// <example>var hasKey = v.ContainsKey("key");</example>
	public bool ContainsKey(string key) {
		if(key == null) {
			throw new ArgumentNullException("key", "Could not check key in json value: key cannot be null.");
		}
		// Only objects have keys. Null and all other values throw instead of returning false.
		if(objRef is ReflectableDict<string,JsonValue>) {
			return (objRef as ReflectableDict<string,JsonValue>).ContainsKey(key);
		}
		if(IsNull) {
			throw new JsonIndexException($"Could not check key in null json value for key '{key}'.");
		} else {
			throw new JsonIndexException($"Could not check key in struct json value for key '{key}'.");
		}
	}
	/// <summary>attempts to get an element of a json object by key</summary>
	/// <returns>true if the tried key existed</returns>
	/// <example><code>
	/// JsonValue v;
	/// if(v.TryGetValue("key",out var test)) {
	/// 	v1 = test;
	/// }
	/// </code></example>
	public bool TryGetValue(string key, out JsonValue value) {
		if(key == null) {
			throw new ArgumentNullException("key", "Could not try get value in json value: key cannot be null.");
		}
		// The out value is assigned only by the dictionary. Every other path throws, so the
		// compiler accepts the method.
		if(objRef is ReflectableDict<string,JsonValue>) {
			return (objRef as ReflectableDict<string,JsonValue>).TryGetValue(key, out value);
		}
		if(IsNull) {
			throw new JsonIndexException($"Could not try get value in null json value for key '{key}'.");
		} else {
			throw new JsonIndexException($"Could not try get value in struct json value for key '{key}'.");
		}
	}
	/// <summary>gets/sets an object value container with the key</summary>
	/// <example><code>
	/// var v1 = JsonValue.Dict;
	/// v1["key"] = 7;
	/// var v2 = v1["key"];
	/// </code></example>
	public JsonValue this[string key] {
		// The indexer is strict: a missing key throws KeyNotFoundException, unlike Get's default
		// of safe.
		get => Get(key, safe:false);
		set {
			if(key == null) {
				throw new ArgumentNullException("key", "Could not set index json value: key cannot be null.");
			}
			// A null value is stored as the JSON Null, so keys never hold a C# null through this
			// setter.
			if(objRef is ReflectableDict<string,JsonValue>) {
				(objRef as ReflectableDict<string,JsonValue>)[key] = value ?? Null;
			} else {
				if(IsNull) {
					throw new JsonIndexException($"Could not set index null json value for key '{key}'.");
				} else {
					throw new JsonIndexException($"Could not set index struct json value for key '{key}'.");
				}
			}
		}
	}
	/// <summary>gets the object at the specified index in a json array</summary>
	/// <example><code>
	/// var v1 = JsonValue.List;
	/// v1[0] = 7;
	/// var v2 = v1[0];
	/// </code></example>
	public JsonValue this[int index] {
		// A missing index throws, unlike Get's default of safe.
		get => Get(index, safe:false);
		set {
			// A null value is stored as the JSON Null.
			if(objRef is FlexibleList<JsonValue>) {
				(objRef as FlexibleList<JsonValue>)[index] = value ?? Null;
			} else {
				if(objRef is TypedArray) {
					throw new JsonIndexException($"Cannot set index on TypedArray json value.");
				}
				if(IsNull) {
					throw new JsonIndexException($"Could not set index null json value for index '{index}'.");
				} else {
					throw new JsonIndexException($"Could not set index struct json value for index '{index}'.");
				}
			}
		}
	}
	/// <summary>enumerates the keys in an object</summary>
	public System.Collections.Generic.ICollection<string> Keys {
		get {
			if(objRef is ReflectableDict<string,JsonValue>) {
				return (objRef as ReflectableDict<string,JsonValue>).Keys;
			}
			if(IsNull) {
				throw new JsonIndexException("Could not enumerate keys for null json value.");
			} else {
				throw new JsonIndexException("Could not enumerate keys for struct json value.");
			}
		}
	}
	/// <summary>
	/// For a FlexibleList, the indices come from the list, so gaps can be skipped. A typed array
	/// always yields 0 to Length-1.
	/// </summary>
	public System.Collections.Generic.IEnumerable<int> Indices {
		get {
			if(objRef is FlexibleList<JsonValue>) {
				return (objRef as FlexibleList<JsonValue>).Indices;
			}
			if(objRef is TypedArray) {
				return Enumerable.Range(0, (objRef as TypedArray).Length);
			}
			if(IsNull) {
				throw new JsonIndexException("Could not enumerate indices for null json value.");
			} else {
				throw new JsonIndexException("Could not enumerate indices for struct json value.");
			}
		}
	}
	/// <summary>enumerates the values in an object or array</summary>
	public System.Collections.Generic.IEnumerable<JsonValue> Values {
		// For an object, this yields values only; their keys are dropped.
		get {
			if(objRef is ReflectableDict<string,JsonValue>) {
				return (objRef as ReflectableDict<string,JsonValue>).Values;
			}
			if(objRef is FlexibleList<JsonValue>) {
				return (objRef as FlexibleList<JsonValue>);
			}
			// The typed array is returned as this enumerable through its own implementation.
			if(objRef is TypedArray) {
				return (objRef as TypedArray);
			}
			if(IsNull) {
				throw new JsonIndexException("Could not enumerate values for null json value.");
			} else {
				throw new JsonIndexException("Could not enumerate values for struct json value.");
			}
		}
	}
	/// <summary>enumerates the keys and values in an object</summary>
	public System.Collections.Generic.IEnumerable<KeyValuePair<string,JsonValue>> Pairs {
		// This is an iterator, so the exception for non-objects is raised only when enumeration
		// begins, not when the property is read.
		get {
			if(objRef is ReflectableDict<string,JsonValue>) {
				foreach(var kvp in (objRef as ReflectableDict<string,JsonValue>)) {
					yield return kvp;
				}
			} else {
				if(IsNull) {
					throw new JsonIndexException("Could not enumerate keys for null json value.");
				} else {
					throw new JsonIndexException("Could not enumerate keys for struct json value.");
				}
			}
		}
	}
	/// <summary>the type of an array json value</summary>
	public JArrayType ArrayType {
		// Any other typed array, including UShortArray and UIntArray, reports NotAnArray. The
		// constructors use this value to reject those types.
		get {
			if(objRef is FlexibleList<JsonValue>) {
				return JArrayType.Any;
			}
			if(objRef is ByteArray) {
				return JArrayType.UInt8;
			}
			if(objRef is SByteArray) {
				return JArrayType.Int8;
			}
			if(objRef is ShortArray) {
				return JArrayType.Int16;
			}
			if(objRef is IntArray) {
				return JArrayType.Int32;
			}
			if(objRef is FloatArray) {
				return JArrayType.Float32;
			}
			if(objRef is DoubleArray) {
				return JArrayType.Float64;
			}
			return JArrayType.NotAnArray;
		}
	}
	/// <summary>converts a json value to a raw object on the heap, raw values are unwrapped. use it sparingly because it performs many data conversions and allocations</summary>
	[Obsolete("Allocates")]
	public object ToRawValue() {
		// Conversion is recursive: objects become Dictionary<string,object> and arrays become
		// List<object>, all the way down.
		if(IsObject) {
			Dictionary<string,object> dict = new Dictionary<string,object>();
			foreach(var kvp in Pairs) {
				dict[kvp.Key] = kvp.Value.ToRawValue();
			}
			return dict;
		}
		if(IsArray) {
			if(objRef is TypedArray) {
				List<object> list = new List<object>();
				TypedArray array = (TypedArray)objRef;
				JArrayType arrayType = ArrayType;
				// Typed array elements are boxed as double?. ArrayType never yields the other
				// typed arrays here, because the constructors reject them.
				switch(arrayType) {
					// switch for performing proper conversions on the primitves
					// for loop is more efficient than foreach here, because its a known type so counting is faster
					case JArrayType.Int8: for(int i=0;i<array.Length;i++) list.Add((double?)(SByte?)array.GetValue(i)); break;
					case JArrayType.UInt8: for(int i=0;i<array.Length;i++) list.Add((double?)(Byte?)array.GetValue(i)); break;
					case JArrayType.Int16: for(int i=0;i<array.Length;i++) list.Add((double?)(Int16?)array.GetValue(i)); break;
					case JArrayType.Int32: for(int i=0;i<array.Length;i++) list.Add((double?)(Int32?)array.GetValue(i)); break;
					case JArrayType.Float32: for(int i=0;i<array.Length;i++) list.Add((double?)(Single?)array.GetValue(i)); break;
					case JArrayType.Float64: for(int i=0;i<array.Length;i++) list.Add((double?)(Double?)array.GetValue(i)); break;
				}
				return list;
			}
			List<object> arr = new List<object>();
			foreach(var item in Values) {
				arr.Add(item.ToRawValue());
			}
			return arr;
		}
		// Strings and other wrapped objects come back unchanged.
		if(objRef != null) {
			return objRef;
		}
		if(IsNull) {
			return null;
		}
		if(IsBool) {
			return IsTrue;
		}
		// A number comes back as a boxed double, even if it was built from an int.
		return structVal;
	}
	/// <summary>performs a light validation on the current json object, does nothing if not an object</summary>
	/// <returns>true if json object successfully validates</returns>
	public bool Validate(JsonValue.Validation col, bool throwException = false) => _Validate(col, throwException ? (Func<Exception,Exception>)(e=>e) : null);
	/// <summary>performs a light validation on the current json object, does nothing if not an object</summary>
	public void Validate(JsonValue.Validation col, Func<Exception,Exception> exceptionFactory) => _Validate(col, exceptionFactory);
	/// <summary>
	/// Keys are checked first and indices second. The first failure stops the check. Without a
	/// factory it returns false; with one it throws.
	/// </summary>
	private bool _Validate(JsonValue.Validation col, Func<Exception,Exception> exceptionFactory) {
		Exception e;
		// validate keys
		if(col.HasKeys) {
			foreach(var k in col.Keys) {
				e = _Validate(k.Key, k.Value);
				if(e != null) {
					if(exceptionFactory == null) {
						return false;
					}
					// If the factory itself throws, that is ignored and the original validation
					// exception is thrown.
					try {
						e = exceptionFactory(e);
					} catch {}
					throw e;
				}
			}
		}
		// validate indices
		if(col.HasIndices) {
			foreach(var k in col.Indices) {
				e = _Validate(k.Key, k.Value);
				if(e != null) {
					if(exceptionFactory == null) {
						return false;
					}
					try {
						e = exceptionFactory(e);
					} catch {}
					throw e;
				}
			}
		}
		return true;
	}
	/// <summary>performs secondary validation verifying a single key</summary>
	/// <returns>true if the key had the value specified, with the type specified</returns>
	public bool Validate(string key, JsonType type, bool throwException = false) => _Validate(key, type, throwException ? (Func<Exception,Exception>)(e=>e) : null);
	/// <summary>performs secondary validation verifying a single key</summary>
	public void Validate(string key, JsonType type, Func<Exception,Exception> exceptionFactory) => _Validate(key, type, exceptionFactory);
	private bool _Validate(string key, JsonType type, Func<Exception,Exception> exceptionFactory) {
		Exception e = _Validate(key, type);
		if(e != null) {
			if(exceptionFactory != null) {
				try {
					e = exceptionFactory(e);
				} catch {}
				throw e;
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Indices are checked against this same value, so a Validation with both keys and indices
	/// cannot pass on either an object or an array.
	/// </summary>
	private Exception _Validate(string key, JsonType type) {
		if(!IsObject) {
			// object is not correct type
			return ValidationException(key, type, false, "parent was not an object.");
		}
		// check the value in the dictionary
		var d = objRef as ReflectableDict<string,JsonValue>;
		// A missing key passes only when the type allows Undefined or Falsy.
		if(!d.TryGetValue(key, out JsonValue value)) {
			// key was missing from dictionary
			if((type & JsonType.Undefined) == 0 && (type & JsonType.Falsy) == 0) {
				return ValidationException(key, type, false, "value was missing.");
			}
			return null;
		}
		return ValidateValue(key, type, value, false);
	}
	/// <summary>performs secondary validation verifying a single index</summary>
	/// <returns>true if the index had the value specified, with the type specified</returns>
	public bool Validate(int index, JsonType type, bool throwException = false) => _Validate(index, type, throwException ? (Func<Exception,Exception>)(e=>e) : null);
	/// <summary>performs secondary validation verifying a single index</summary>
	public void Validate(int index, JsonType type, Func<Exception,Exception> exceptionFactory) => _Validate(index, type, exceptionFactory);
	private bool _Validate(int index, JsonType type, Func<Exception,Exception> exceptionFactory) {
		Exception e = _Validate(index, type);
		if(e != null) {
			if(exceptionFactory != null) {
				try {
					e = exceptionFactory(e);
				} catch {}
				throw e;
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// For a typed array, the element is wrapped through the object constructor before its type is
	/// checked.
	/// </summary>
	private Exception _Validate(int index, JsonType type) {
		// try to do some reflection to get the value
		JsonValue value;
		if(objRef is FlexibleList<JsonValue>) {
			var list = objRef as FlexibleList<JsonValue>;
			// check the value in the dictionary
			if(!list.TryGetValue(index, out value)) {
				// key was missing from dictionary
				if((type & JsonType.Undefined) == 0 && (type & JsonType.Falsy) == 0) {
					return ValidationException(index.ToStringInvariant(), type, true, "value was missing.");
				}
				return null;
			}
		} else if(objRef is TypedArray) {
			var typed = objRef as TypedArray;
			// check the value in the dictionary
			if(index < 0 || index >= typed.Length) {
				// key was missing from dictionary
				if((type & JsonType.Undefined) == 0 && (type & JsonType.Falsy) == 0) {
					return ValidationException(index.ToStringInvariant(), type, true, "value was missing.");
				}
				return null;
			}
			value = new JsonValue(typed.GetValue(index));
		} else {
			// object is not correct type
			return ValidationException(index.ToStringInvariant(), type, true, "parent was not an object.");
		}
		return ValidateValue(index, type, value, true);
	}
	/// <summary>
	/// Each named type is matched by value. Flag combinations fall to the default case.
	/// </summary>
	private Exception ValidateValue<T>(T name, JsonType type, JsonValue value, bool isIndex) {
		switch(type) {
			case JsonType.Array: return value.IsArray ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Bool: return value.IsBool ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Byte: return value.IsByte ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Double: return value.IsDouble ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			// Falsy accepts JSON null and false. Zero and the empty string do not count.
			case JsonType.Falsy: return value.IsNull || (value.IsBool && value.IsFalse) ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Float: return value.IsFloat ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Float32Array: return value.IsFloat32Array ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Float64Array: return value.IsFloat64Array ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Int: return value.IsInt ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Int16Array: return value.IsInt16Array ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Int32Array: return value.IsInt32Array ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			// IsInt64Array is always false, so this check always fails.
			case JsonType.Int64Array: return value.IsInt64Array ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Long: return value.IsLong ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Null:
			// An existing key is accepted only when its value is JSON null.
			case JsonType.NullOrUndefined: return value.IsNull ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Object: return value.IsObject ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.SByte: return value.IsSByte ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Short: return value.IsShort ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.String: return value.IsString ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Truthy: return value.IsNull || (value.IsBool && value.IsFalse) ? ValidationException(name.ToStringInvariant(), type, isIndex) : null;
			case JsonType.TypedArray: return value.IsTypedArray ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.UInt: return value.IsUInt ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.UInt8Array: return value.IsUInt8Array ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.ULong: return value.IsULong ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			// If the key exists, Undefined fails. An absent key was accepted before this point.
			case JsonType.Undefined: return ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.UShort: return value.IsUShort ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			case JsonType.Value: return value.IsValue ? null : ValidationException(name.ToStringInvariant(), type, isIndex);
			default: {
				// value fall through, if the value is anything we don't recognize, we'll just have to check each flag
				// first unpack the enum into all the possible types
				// then loop through all the possible types checking for zero recursively
				Exception e;
				bool foundMatch = false;
				// Walks every single-bit flag up to the largest JsonType value. For example,
				// Int|String tests Int, then String, and accepts the first one that matches.
				for(int i=1,s=maxJsonTypeVal;i<=s;i<<=1) {
					JsonType subType = (JsonType)i;
					if((type & subType) != 0) {
						e = ValidateValue(name, subType, value, isIndex);
						if(e == null) {
							foundMatch = true;
							break;
						}
					}
				}
				if(!foundMatch) {
					return ValidationException(name.ToStringInvariant(), type, isIndex);
				}
				return null;
			}
		}
	}
	private Exception ValidationException(string key, JsonType type, bool isIndex, string reason = null) {
		string message;
		if(isIndex) {
			message = reason == null ? "Couldn't validate json item at index {0} to be of type {1}" : "Couldn't validate json item at index {0} to be of type {1}: {2}";
		} else {
			message = reason == null ? "Couldn't validate json key '{0}' to be of type {1}" : "Couldn't validate json key '{0}' to be of type {1}: {2}";
		}
		if(reason == null) {
			return new JsonValidationException(string.Format(message, key, type.GetName<JsonType>()));
		} else {
			return new JsonValidationException(string.Format(message, key, type.GetName<JsonType>(), reason));
		}
	}
	private string Debugify() => ToString(true, truncate:TruncateDebugView);
	/// <summary>returns a readable string representation of the object</summary>
	public override string ToString() => ToString(false, false);
	/// <summary>returns a readable string representation of the object, and optionally converts the json object to a string</summary>
	public string ToString(bool stringify, bool truncate = false) {
		if(IsNull) {
			if(!stringify) {
				return null;
			}
			return @"null";
		}
		if(!stringify) {
			if(IsObject) return @"JsonValue:Object";
			if(IsArray) {
				JArrayType type = ArrayType;
				// Gives a name like JsonValue:Int32Array when the value is a typed array and
				// JsonValue:Array otherwise. It relies on Any being below 1.
				return (int)type >= 1 ? "JsonValue:" + type.GetName<JArrayType>() + "Array" : "JsonValue:Array";
			}
			// For a plain ToString, strings come back raw without quotes, and a JSON null returns
			// a C# null.
			if(objRef != null) return objRef.ToStringInvariant();
			if(IsBool) return IsTrue ? "True" : "False";
			return structVal.ToStringInvariant();
		}
		// typed dict
		if(objRef is ReflectableDict<string,JsonValue>) {
			var dict = objRef as ReflectableDict<string,JsonValue>;
			var builder = new System.Text.StringBuilder();
			bool first = true;
			builder.Append('{');
			if(truncate) {
				int i = 0;
				foreach(var kvp in dict) {
					// this will write the first 20 items in the dictionary, and the last 20
					if(dict.Count > 40 && (i>=20 && i<(dict.Count-20))) {
						if(i == 20) {
							builder.Append(",...");
						}
						i++;
						continue;
					}
					// Keys are escaped like string values. Values are written recursively with the
					// same truncation.
					builder.AppendFormat("{2}\"{0}\":{1}", kvp.Key.Escape(StringEscapeStyle.Json), kvp.Value.ToString(true, truncate), first ? "" : ",");
					first = false;
					i++;
				}
			} else {
				foreach(var kvp in dict) {
					builder.AppendFormat("{2}\"{0}\":{1}", kvp.Key.Escape(StringEscapeStyle.Json), kvp.Value.ToString(true, truncate), first ? "" : ",");
					first = false;
				}
			}
			builder.Append('}');
			return builder.ToString();
		}
		// typed list
		if(objRef is FlexibleList<JsonValue>) {
			var builder = new System.Text.StringBuilder();
			var list = objRef as FlexibleList<JsonValue>;
			bool first = true;
			builder.Append('[');
			if(truncate) {
				for(int i=0;i<list.Count;i++) {
					// this will write the first 20 items in the list, and the last 20
					if(list.Count > 40 && (i>=20 && i<(list.Count-20))) {
						// This jumps the loop to Count-20, so the final 20 items are printed after
						// the marker.
						i = list.Count - 20;
						builder.Append(",...");
					}
					// A missing index in a sparse list prints as null, which keeps positions
					// aligned.
					var str = list.ContainsIndex(i) ? list[i].ToString(true, truncate) : "null";
					builder.AppendFormat("{1}{0}", str, first ? "" : ",");
					first = false;
				}
			} else {
				for(int i=0;i<list.Count;i++) {
					var str = list.ContainsIndex(i) ? list[i].ToString(true, truncate) : "null";
					builder.AppendFormat("{1}{0}", str, first ? "" : ",");
					first = false;
				}
			}
			builder.Append(']');
			return builder.ToString();
		}
		// typed array
		if(objRef is TypedArray) {
			var builder = new System.Text.StringBuilder();
			var array = objRef as TypedArray;
			bool first = true;
			builder.Append('[');
			if(truncate) {
				for(int i=0;i<array.Length;i++) {
					// this will write the first 20 items in the array, and the last 20
					if(array.Length > 40 && (i>=20 && i<(array.Length-20))) {
						i = array.Length - 20;
						builder.Append(",...");
					}
					builder.AppendFormat("{1}{0}", array.GetValue(i).ToStringInvariant(), first ? "" : ",");
					first = false;
				}
			} else {
				for(int i=0;i<array.Length;i++) {
					builder.AppendFormat("{1}{0}", array.GetValue(i).ToStringInvariant(), first ? "" : ",");
					first = false;
				}
			}
			builder.Append(']');
			return builder.ToString();
		}
		// primitives
		if(IsBool) return IsTrue ? @"true" : @"false";
		// string
		if(IsString) return "\"" + ((string)objRef).Escape(StringEscapeStyle.Json) + '\"';
		// number
		if(objRef != null) return objRef.ToStringInvariant();
		return structVal.ToStringInvariant();
	}

	#endregion

	#region Own Methods/Properties
	/// <summary>
	/// Containers hash by reference, which matches Equals comparing them through objRef.Equals.
	/// </summary>
	public override int GetHashCode() {
		if(objRef != null) {
			return objRef.GetHashCode();
		}
		if(IsNull) {
			return 0;
		} else if(IsBool) {
			return IsTrue ? true.GetHashCode() : false.GetHashCode();
		} else {
			return structVal.GetHashCode();
		}
	}
	public override bool Equals(object obj) {
		if(obj == null) {
			return false;
		}
		if(obj is JsonValue) {
			return Equals((JsonValue)obj);
		}
		// A non-JsonValue argument is converted through ConversionMap. An unmapped type is never
		// equal.
		if(!TryConvertValue(obj, out object mapped)) {
			return false;
		}
		// convertValue:false is used because mapped is already converted. The == operator then calls
		// back into Equals(JsonValue).
		return new JsonValue(mapped, convertValue:false) == this;
	}
	public bool Equals(JsonValue other) {
		if(objRef != null) {
			// If this value has a reference and the other does not, they are unequal. Strings
			// compare by value through string.Equals.
			if(other.IsRefNull()) {
				return false;
			}
			return objRef.Equals(other.objRef);
		}
		if(IsNull) {
			// A C# null is treated as equal to JSON null.
			if(other.IsRefNull()) {
				return true;
			}
			return other.IsNull;
		}
		if(other.IsRefNull()) {
			return false;
		}
		if(IsBool) {
			if(!other.IsBool) {
				return false;
			}
			return (IsTrue == other.IsTrue) || (IsFalse == other.IsFalse);
		}
		return other.objRef == null && structVal == other.structVal;
	}

	/// <summary>gets whether or not the json value is a byte type</summary>
	/// <returns>true if the value is a byte</returns>
	public bool IsByte {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			// Each integer check requires a whole number within the target range. Bools and null
			// are excluded first because their NaN or infinity would confuse these comparisons.
			if(Calc.Truncate(structVal) == structVal && structVal >= 0 && structVal <= Byte.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a sbyte type</summary>
	/// <returns>true if the value is a sbyte</returns>
	public bool IsSByte {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= SByte.MinValue && structVal <= SByte.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a short type</summary>
	/// <returns>true if the value is a short</returns>
	public bool IsShort {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= Int16.MinValue && structVal <= Int16.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a ushort type</summary>
	/// <returns>true if the value is a ushort</returns>
	public bool IsUShort {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= UInt16.MinValue && structVal <= UInt16.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a int type</summary>
	/// <returns>true if the value is an int</returns>
	public bool IsInt {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= Int32.MinValue && structVal <= Int32.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a uint type</summary>
	/// <returns>true if the value is a uint</returns>
	public bool IsUInt {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= UInt32.MinValue && structVal <= UInt32.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a long type</summary>
	/// <returns>true if the value is a long</returns>
	public bool IsLong {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= Int64.MinValue && structVal <= Int64.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a ulong type</summary>
	/// <returns>true if the value is a ulong</returns>
	public bool IsULong {
		get {
			if(objRef != null || IsBool || IsNull) {
				return false;
			}
			if(Calc.Truncate(structVal) == structVal && structVal >= UInt64.MinValue && structVal <= UInt64.MaxValue) {
				return true;
			}
			return false;
		}
	}
	/// <summary>gets whether or not the json value is a float type</summary>
	/// <returns>true if the value is a float</returns>
	/// <remarks>Alias of IsDouble</remarks>
	public bool IsFloat => IsDouble;
	/// <summary>gets whether or not the json value is a double type</summary>
	/// <returns>true if the value is a double</returns>
	public bool IsDouble => objRef.IsRefNull() && !IsBool && !IsNull;
	/// <summary>gets whether or not the json value is a bool</summary>
	/// <returns>true if the value is a bool</returns>
	public bool IsBool => Double.IsInfinity(structVal);
	/// <summary>gets whether or not the json value is a bool that is true</summary>
	/// <returns>true if json value is true</returns>
	public bool IsTrue => Double.IsPositiveInfinity(structVal);
	/// <summary>gets whether or not the json value is a bool that is false</summary>
	/// <returns>true if json value is false</returns>
	public bool IsFalse => Double.IsNegativeInfinity(structVal);
	/// <summary>gets whether or not the json value is a string</summary>
	/// <returns>true if the value is a string</returns>
	public bool IsString => objRef is string;
	/// <summary>gets whether or not the json value is an object</summary>
	/// <returns>true if the value is an object</returns>
	public bool IsObject => objRef is ReflectableDict<string,JsonValue>;
	/// <summary>gets whether or not the json value is an array type (any typed or untyped array)</summary>
	/// <returns>true if the value is an array type</returns>
	public bool IsArray => (objRef is FlexibleList<JsonValue>) || (objRef is TypedArray);
	/// <summary>gets whether or not the json value is a null type</summary>
	/// <returns>true if the value is a null</returns>
	public bool IsNull => Double.IsNaN(structVal);
	/// <summary>gets whether or not the json value is a non-container type (value type)</summary>
	/// <returns>true if the json value is a non-container type</returns>
	public bool IsValue => !IsArray && !IsObject;
	/// <summary>gets whether or not the json value is a typed array</summary>
	/// <returns>true if the json value is a typed array</returns>
	public bool IsTypedArray => objRef is TypedArray;
	/// <summary>gets whether or not the json value is a int8 array</summary>
	/// <returns>true if the json value is a int 8 array</returns>
	public bool IsInt8Array => objRef is SByteArray;
	/// <summary>gets whether or not the json value is a uint8 array</summary>
	/// <returns>true if the json value is a uint 8 array</returns>
	public bool IsUInt8Array => objRef is ByteArray;
	/// <summary>gets whether or not the json value is a int16 array</summary>
	/// <returns>true if the json value is a int 16 array</returns>
	public bool IsInt16Array => objRef is ShortArray;
	/// <summary>gets whether or not the json value is a int32 array</summary>
	/// <returns>true if the json value is a int 32 array</returns>
	public bool IsInt32Array => objRef is IntArray;
	/// <summary>gets whether or not the json value is a int64 array</summary>
	/// <returns>true if the json value is a int 64 array</returns>
	public bool IsInt64Array => false;
	/// <summary>gets whether or not the json value is a float32 array</summary>
	/// <returns>true if the json value is a float 32 array</returns>
	public bool IsFloat32Array => objRef is FloatArray;
	/// <summary>gets whether or not the json value is a float64 array</summary>
	/// <returns>true if the json value is a float 64 array</returns>
	public bool IsFloat64Array => objRef is DoubleArray;
	#endregion

	#region Operators
	#region Math Operators with non-null JsonValue on either or both sides
	public static double operator*(JsonValue lhs, JsonValue rhs) {
		// Arithmetic accepts only numbers. Bools (stored as infinities) are rejected, so they
		// never leak into a result.
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '*' on non-numeric JsonValue.");
		return lhs.structVal * rhs.structVal;
	}
	public static double operator*(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '*' on non-numeric JsonValue.");
		return lhs * rhs.structVal;
	}
	public static double operator*(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '*' on non-numeric JsonValue.");
		return lhs.structVal * rhs;
	}
	/// <summary>
	/// These integer overloads widen to double and reuse the double overloads and their checks.
	/// </summary>
	public static double operator*(int lhs, JsonValue rhs) => (double)lhs * rhs;
	public static double operator*(JsonValue lhs, int rhs) => lhs * (double)rhs;
	public static double operator*(uint lhs, JsonValue rhs) => (double)lhs * rhs;
	public static double operator*(JsonValue lhs, uint rhs) => lhs * (double)rhs;
	public static double operator*(long lhs, JsonValue rhs) => (double)lhs * rhs;
	public static double operator*(JsonValue lhs, long rhs) => lhs * (double)rhs;
	public static double operator*(ulong lhs, JsonValue rhs) => (double)lhs * rhs;
	public static double operator*(JsonValue lhs, ulong rhs) => lhs * (double)rhs;
	public static double operator/(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '/' on non-numeric JsonValue.");
		return lhs.structVal / rhs.structVal;
	}
	public static double operator/(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '/' on non-numeric JsonValue.");
		return lhs / rhs.structVal;
	}
	public static double operator/(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '/' on non-numeric JsonValue.");
		return lhs.structVal / rhs;
	}
	public static double operator/(int lhs, JsonValue rhs) => (double)lhs / rhs;
	public static double operator/(JsonValue lhs, int rhs) => lhs / (double)rhs;
	public static double operator/(uint lhs, JsonValue rhs) => (double)lhs / rhs;
	public static double operator/(JsonValue lhs, uint rhs) => lhs / (double)rhs;
	public static double operator/(long lhs, JsonValue rhs) => (double)lhs / rhs;
	public static double operator/(JsonValue lhs, long rhs) => lhs / (double)rhs;
	public static double operator/(ulong lhs, JsonValue rhs) => (double)lhs / rhs;
	public static double operator/(JsonValue lhs, ulong rhs) => lhs / (double)rhs;
	public static double operator+(JsonValue val) {
		if(!val.IsDouble) throw new InvalidOperationException("Cannot perform operation '+' on non-numeric JsonValue.");
		return +val.structVal;
	}
	public static double operator+(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '+' on non-numeric JsonValue.");
		return lhs.structVal + rhs.structVal;
	}
	public static double operator+(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '+' on non-numeric JsonValue.");
		return lhs + rhs.structVal;
	}
	public static double operator+(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '+' on non-numeric JsonValue.");
		return lhs.structVal + rhs;
	}
	public static double operator+(int lhs, JsonValue rhs) => (double)lhs + rhs;
	public static double operator+(JsonValue lhs, int rhs) => lhs + (double)rhs;
	public static double operator+(uint lhs, JsonValue rhs) => (double)lhs + rhs;
	public static double operator+(JsonValue lhs, uint rhs) => lhs + (double)rhs;
	public static double operator+(long lhs, JsonValue rhs) => (double)lhs + rhs;
	public static double operator+(JsonValue lhs, long rhs) => lhs + (double)rhs;
	public static double operator+(ulong lhs, JsonValue rhs) => (double)lhs + rhs;
	public static double operator+(JsonValue lhs, ulong rhs) => lhs + (double)rhs;
	/// <summary>
	/// This concatenates the plain ToString, so a JSON null adds nothing and strings appear without
	/// quotes.
	/// </summary>
	public static string operator+(string lhs, JsonValue rhs) => lhs + rhs.ToString();
	public static string operator+(JsonValue lhs, string rhs) => lhs.ToString() + rhs;
	public static double operator-(JsonValue val) {
		if(!val.IsDouble) throw new InvalidOperationException("Cannot perform operation '-' on non-numeric JsonValue.");
		return -val.structVal;
	}
	public static double operator-(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '-' on non-numeric JsonValue.");
		return lhs.structVal - rhs.structVal;
	}
	public static double operator-(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '-' on non-numeric JsonValue.");
		return lhs - rhs.structVal;
	}
	public static double operator-(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '-' on non-numeric JsonValue.");
		return lhs.structVal - rhs;
	}
	public static double operator-(int lhs, JsonValue rhs) => (double)lhs - rhs;
	public static double operator-(JsonValue lhs, int rhs) => lhs - (double)rhs;
	public static double operator-(uint lhs, JsonValue rhs) => (double)lhs - rhs;
	public static double operator-(JsonValue lhs, uint rhs) => lhs - (double)rhs;
	public static double operator-(long lhs, JsonValue rhs) => (double)lhs - rhs;
	public static double operator-(JsonValue lhs, long rhs) => lhs - (double)rhs;
	public static double operator-(ulong lhs, JsonValue rhs) => (double)lhs - rhs;
	public static double operator-(JsonValue lhs, ulong rhs) => lhs - (double)rhs;
	public static double operator%(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '%' on non-numeric JsonValue.");
		return lhs.structVal % rhs.structVal;
	}
	public static double operator%(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '%' on non-numeric JsonValue.");
		return lhs % rhs.structVal;
	}
	public static double operator%(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '%' on non-numeric JsonValue.");
		return lhs.structVal % rhs;
	}
	public static double operator%(int lhs, JsonValue rhs) => (double)lhs % rhs;
	public static double operator%(JsonValue lhs, int rhs) => lhs % (double)rhs;
	public static double operator%(uint lhs, JsonValue rhs) => (double)lhs % rhs;
	public static double operator%(JsonValue lhs, uint rhs) => lhs % (double)rhs;
	public static double operator%(long lhs, JsonValue rhs) => (double)lhs % rhs;
	public static double operator%(JsonValue lhs, long rhs) => lhs % (double)rhs;
	public static double operator%(ulong lhs, JsonValue rhs) => (double)lhs % rhs;
	public static double operator%(JsonValue lhs, ulong rhs) => lhs % (double)rhs;
	#endregion

	#region Relational Operators with JsonValues and numbers
	public static bool operator>(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '>' on non-numeric JsonValue.");
		return lhs.structVal > rhs.structVal;
	}
	public static bool operator>(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '>' on non-numeric JsonValue.");
		return lhs > rhs.structVal;
	}
	public static bool operator>(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '>' on non-numeric JsonValue.");
		return lhs.structVal > rhs;
	}
	public static bool operator>(int lhs, JsonValue rhs) => (double)lhs > rhs;
	public static bool operator>(JsonValue lhs, int rhs) => lhs > (double)rhs;
	public static bool operator>(uint lhs, JsonValue rhs) => (double)lhs > rhs;
	public static bool operator>(JsonValue lhs, uint rhs) => lhs > (double)rhs;
	public static bool operator>(long lhs, JsonValue rhs) => (double)lhs > rhs;
	public static bool operator>(JsonValue lhs, long rhs) => lhs > (double)rhs;
	public static bool operator>(ulong lhs, JsonValue rhs) => (double)lhs > rhs;
	public static bool operator>(JsonValue lhs, ulong rhs) => lhs > (double)rhs;
	public static bool operator<(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '<' on non-numeric JsonValue.");
		return lhs.structVal < rhs.structVal;
	}
	public static bool operator<(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '<' on non-numeric JsonValue.");
		return lhs < rhs.structVal;
	}
	public static bool operator<(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '<' on non-numeric JsonValue.");
		return lhs.structVal < rhs;
	}
	public static bool operator<(int lhs, JsonValue rhs) => (double)lhs < rhs;
	public static bool operator<(JsonValue lhs, int rhs) => lhs < (double)rhs;
	public static bool operator<(uint lhs, JsonValue rhs) => (double)lhs < rhs;
	public static bool operator<(JsonValue lhs, uint rhs) => lhs < (double)rhs;
	public static bool operator<(long lhs, JsonValue rhs) => (double)lhs < rhs;
	public static bool operator<(JsonValue lhs, long rhs) => lhs < (double)rhs;
	public static bool operator<(ulong lhs, JsonValue rhs) => (double)lhs < rhs;
	public static bool operator<(JsonValue lhs, ulong rhs) => lhs < (double)rhs;
	// greater than or equal
	public static bool operator>=(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '>=' on non-numeric JsonValue.");
		return lhs.structVal >= rhs.structVal;
	}
	public static bool operator>=(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '>=' on non-numeric JsonValue.");
		return lhs >= rhs.structVal;
	}
	public static bool operator>=(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '>=' on non-numeric JsonValue.");
		return lhs.structVal >= rhs;
	}
	public static bool operator>=(int lhs, JsonValue rhs) => (double)lhs >= rhs;
	public static bool operator>=(JsonValue lhs, int rhs) => lhs >= (double)rhs;
	public static bool operator>=(uint lhs, JsonValue rhs) => (double)lhs >= rhs;
	public static bool operator>=(JsonValue lhs, uint rhs) => lhs >= (double)rhs;
	public static bool operator>=(long lhs, JsonValue rhs) => (double)lhs >= rhs;
	public static bool operator>=(JsonValue lhs, long rhs) => lhs >= (double)rhs;
	public static bool operator>=(ulong lhs, JsonValue rhs) => (double)lhs >= rhs;
	public static bool operator>=(JsonValue lhs, ulong rhs) => lhs >= (double)rhs;
	public static bool operator<=(JsonValue lhs, JsonValue rhs) {
		if(!lhs.IsDouble || !rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '<=' on non-numeric JsonValue.");
		return lhs.structVal <= rhs.structVal;
	}
	public static bool operator<=(double lhs, JsonValue rhs) {
		if(!rhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '<=' on non-numeric JsonValue.");
		return lhs <= rhs.structVal;
	}
	public static bool operator<=(JsonValue lhs, double rhs) {
		if(!lhs.IsDouble) throw new InvalidOperationException("Cannot perform operation '<=' on non-numeric JsonValue.");
		return lhs.structVal <= rhs;
	}
	public static bool operator<=(int lhs, JsonValue rhs) => (double)lhs <= rhs;
	public static bool operator<=(JsonValue lhs, int rhs) => lhs <= (double)rhs;
	public static bool operator<=(uint lhs, JsonValue rhs) => (double)lhs <= rhs;
	public static bool operator<=(JsonValue lhs, uint rhs) => lhs <= (double)rhs;
	public static bool operator<=(long lhs, JsonValue rhs) => (double)lhs <= rhs;
	public static bool operator<=(JsonValue lhs, long rhs) => lhs <= (double)rhs;
	public static bool operator<=(ulong lhs, JsonValue rhs) => (double)lhs <= rhs;
	public static bool operator<=(JsonValue lhs, ulong rhs) => lhs <= (double)rhs;
	#endregion

	#region Equality operators
	/// <summary>
	/// Two C# nulls are equal, and a C# null is unequal to anything else. A null lhs never reaches
	/// Equals.
	/// </summary>
	public static bool operator==(JsonValue lhs, object rhs) {
		if(lhs.IsRefNull()) {
			return rhs.IsRefNull();
		}
		return lhs.Equals(rhs);
	}
	public static bool operator!=(JsonValue lhs, object rhs) {
		if(lhs.IsRefNull()) {
			return !rhs.IsRefNull();
		}
		return !lhs.Equals(rhs);
	}
	public static bool operator==(JsonValue lhs, JsonValue rhs) {
		if(lhs.IsRefNull()) {
			return rhs.IsRefNull();
		}
		return lhs.Equals(rhs);
	}
	public static bool operator!=(JsonValue lhs, JsonValue rhs) {
		if(lhs.IsRefNull()) {
			return !rhs.IsRefNull();
		}
		return !lhs.Equals(rhs);
	}
	public static bool operator==(JsonValue lhs, double rhs) {
		if(lhs.IsRefNull()) {
			return false;
		}
		// Only numbers can match. A bool is never equal to a number, and null is never equal to
		// anything.
		if(lhs.IsDouble && lhs.structVal == rhs) {
			return true;
		}
		return false;
	}
	public static bool operator!=(JsonValue lhs, double rhs) {
		if(lhs.IsRefNull()) {
			return true;
		}
		if(lhs.IsDouble && lhs.structVal == rhs) {
			return false;
		}
		return true;
	}
	public static bool operator==(double lhs, JsonValue rhs) {
		if(rhs.IsRefNull()) {
			return false;
		}
		if(rhs.IsDouble && rhs.structVal == lhs) {
			return true;
		}
		return false;
	}
	public static bool operator!=(double lhs, JsonValue rhs) {
		if(rhs.IsRefNull()) {
			return true;
		}
		if(rhs.IsDouble && rhs.structVal == lhs) {
			return false;
		}
		return true;
	}
	public static bool operator==(JsonValue lhs, Single rhs) => lhs == (double)rhs;
	public static bool operator!=(JsonValue lhs, Single rhs) => lhs != (double)rhs;
	public static bool operator==(Single lhs, JsonValue rhs) => (double)lhs == rhs;
	public static bool operator!=(Single lhs, JsonValue rhs) => (double)lhs != rhs;
	public static bool operator==(JsonValue lhs, Int32 rhs) => lhs == (double)rhs;
	public static bool operator!=(JsonValue lhs, Int32 rhs) => lhs != (double)rhs;
	public static bool operator==(Int32 lhs, JsonValue rhs) => (double)lhs == rhs;
	public static bool operator!=(Int32 lhs, JsonValue rhs) => (double)lhs != rhs;
	public static bool operator==(JsonValue lhs, UInt32 rhs) => lhs == (double)rhs;
	public static bool operator!=(JsonValue lhs, UInt32 rhs) => lhs != (double)rhs;
	public static bool operator==(UInt32 lhs, JsonValue rhs) => (double)lhs == rhs;
	public static bool operator!=(UInt32 lhs, JsonValue rhs) => (double)lhs != rhs;
	public static bool operator==(JsonValue lhs, Int64 rhs) => lhs == (double)rhs;
	public static bool operator!=(JsonValue lhs, Int64 rhs) => lhs != (double)rhs;
	public static bool operator==(Int64 lhs, JsonValue rhs) => (double)lhs == rhs;
	public static bool operator!=(Int64 lhs, JsonValue rhs) => (double)lhs != rhs;
	public static bool operator==(JsonValue lhs, UInt64 rhs) => lhs == (double)rhs;
	public static bool operator!=(JsonValue lhs, UInt64 rhs) => lhs != (double)rhs;
	public static bool operator==(UInt64 lhs, JsonValue rhs) => (double)lhs == rhs;
	public static bool operator!=(UInt64 lhs, JsonValue rhs) => (double)lhs != rhs;
	#endregion

	#region Implicit JsonValue operators
	/// <summary>
	/// Every implicit numeric conversion goes through here. Null, bools, strings and containers all
	/// throw.
	/// </summary>
	public static implicit operator double(JsonValue v) {
		if(v.IsRefNull()) {
			throw new JsonTypeConversionException("Tried to implicitly convert json value null reference to double.");
		}
		if(v.IsNull) {
			throw new JsonTypeConversionException("Tried to implicitly convert json value null to double.");
		}
		if(!v.IsDouble) {
			throw new JsonTypeConversionException("Tried to implicitly convert non-numeric json value to double.");
		}
		return v.structVal;
	}
	public static implicit operator float(JsonValue v) => (Single)(double)v;
	/// <summary>
	/// Narrowing is delegated to Cast. Its handling of values that are out of range or fractional
	/// decides the result.
	/// </summary>
	public static implicit operator byte(JsonValue v) => Cast.ToByte((double)v);
	public static implicit operator sbyte(JsonValue v) => Cast.ToSByte((double)v);
	public static implicit operator short(JsonValue v) => Cast.ToShort((double)v);
	public static implicit operator ushort(JsonValue v) => Cast.ToUShort((double)v);
	public static implicit operator int(JsonValue v) => Cast.ToInt((double)v);
	public static implicit operator uint(JsonValue v) => Cast.ToUInt((double)v);
	public static implicit operator long(JsonValue v) => Cast.ToLong((double)v);
	public static implicit operator ulong(JsonValue v) => Cast.ToULong((double)v);
	public static explicit operator Fix53(JsonValue v) => (Fix53)(double)v;
	public static implicit operator bool(JsonValue v) {
		if(v.IsRefNull()) {
			throw new JsonTypeConversionException("Tried to implicitly convert json value null reference to bool.");
		}
		if(v.IsNull) {
			throw new JsonTypeConversionException("Tried to implicitly convert json value null to bool.");
		}
		if(!v.IsBool) {
			throw new JsonTypeConversionException("Tried to implicitly convert non-bool json value to bool.");
		}
		return v.IsTrue;
	}
	/// <summary>
	/// This returns the plain ToString: raw string text, the word True or False, or a C# null for
	/// JSON null.
	/// </summary>
	public static implicit operator string(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return v.ToString();
	}
	public static implicit operator ReflectableDict<string,JsonValue>(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		// These are direct casts, so a value of the wrong kind throws InvalidCastException, and a
		// JSON null gives null.
		return (ReflectableDict<string,JsonValue>)v.objRef;
	}
	public static implicit operator FlexibleList<JsonValue>(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (FlexibleList<JsonValue>)v.objRef;
	}
	public static implicit operator TypedArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (TypedArray)v.objRef;
	}
	public static implicit operator ByteArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (ByteArray)v.objRef;
	}
	public static implicit operator SByteArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (SByteArray)v.objRef;
	}
	public static implicit operator ShortArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (ShortArray)v.objRef;
	}
	public static implicit operator UShortArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (UShortArray)v.objRef;
	}
	public static implicit operator IntArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (IntArray)v.objRef;
	}
	public static implicit operator UIntArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (UIntArray)v.objRef;
	}
	public static implicit operator FloatArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (FloatArray)v.objRef;
	}
	public static implicit operator DoubleArray(JsonValue v) {
		if(v.IsRefNull()) {
			return null;
		}
		return (DoubleArray)v.objRef;
	}

	/// <summary>
	/// Conversions from C# values inherit each constructor's checks. For example, a long above 2^53
	/// or double.NaN throws.
	/// </summary>
	public static implicit operator JsonValue(double v) => new JsonValue(v);
	public static implicit operator JsonValue(byte v) => new JsonValue(v);
	public static implicit operator JsonValue(sbyte v) => new JsonValue(v);
	public static implicit operator JsonValue(short v) => new JsonValue(v);
	public static implicit operator JsonValue(ushort v) => new JsonValue(v);
	public static implicit operator JsonValue(int v) => new JsonValue(v);
	public static implicit operator JsonValue(uint v) => new JsonValue(v);
	public static implicit operator JsonValue(long v) => new JsonValue(v);
	public static implicit operator JsonValue(ulong v) => new JsonValue(v);
	public static implicit operator JsonValue(bool v) => new JsonValue(v);
	public static implicit operator JsonValue(string v) => new JsonValue(v);
	public static implicit operator JsonValue(Fix53 v) => new JsonValue(v);
	/// <summary>
	/// A nullable without a value maps to the shared Null instance.
	/// </summary>
	public static implicit operator JsonValue(Double? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(Byte? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(SByte? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(Int16? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(UInt16? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(Int32? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(UInt32? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(Int64? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(UInt64? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(Boolean? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	public static implicit operator JsonValue(Fix53? v) {
		if(v == null) {
			return JsonValue.Null;
		}
		return new JsonValue(v.Value);
	}
	#endregion

	#region IConvertible conversions
	TypeCode IConvertible.GetTypeCode() {
		// Reporting Object makes the Convert helpers call the ToX members below instead of
		// treating this as a primitive.
		return TypeCode.Object;
	}
	bool IConvertible.ToBoolean(IFormatProvider provider) => (bool)this;
	byte IConvertible.ToByte(IFormatProvider provider) => (byte)this;
	char IConvertible.ToChar(IFormatProvider provider) {
		throw new InvalidCastException("Cannot cast JsonValue to char.");
	}
	DateTime IConvertible.ToDateTime(IFormatProvider provider) {
		throw new InvalidCastException("Cannot cast JsonValue to DateTime.");
	}
	decimal IConvertible.ToDecimal(IFormatProvider provider) {
		throw new InvalidCastException("Cannot cast JsonValue to decimal.");
	}
	double IConvertible.ToDouble(IFormatProvider provider) => (double)this;
	short IConvertible.ToInt16(IFormatProvider provider) => (short)this;
	int IConvertible.ToInt32(IFormatProvider provider) => (int)this;
	long IConvertible.ToInt64(IFormatProvider provider) => (long)this;
	sbyte IConvertible.ToSByte(IFormatProvider provider) => (sbyte)this;
	float IConvertible.ToSingle(IFormatProvider provider) => (float)this;
	string IConvertible.ToString(IFormatProvider provider) => (string)this;
	object IConvertible.ToType(Type conversionType, IFormatProvider provider) {
		if(conversionType == typeof(JsonValue)) {
			return this;
		}
		throw new InvalidCastException($"Cannot cast JsonValue to type '{conversionType.FullName}'.");
	}
	ushort IConvertible.ToUInt16(IFormatProvider provider) => (ushort)this;
	uint IConvertible.ToUInt32(IFormatProvider provider) => (uint)this;
	ulong IConvertible.ToUInt64(IFormatProvider provider) => (ulong)this;
	#endregion
	#endregion

	#region Helper Methods
	/// <summary>
	/// Values the map can convert compare as double. Otherwise the value must itself implement
	/// IComparable&lt;double&gt;, or the result is null.
	/// </summary>
	private static IComparable<double> GetComparable(object v) {
		// convert to double if possible
		object d = ConvertValue(v, false);
		if(d is double) {
			return (double)d;
		}
		// is value a comparable double?
		return v as IComparable<double>;
	}
	/// <summary>
	/// A null input counts as a successful conversion to null. Lookup is by exact type, so a
	/// derived type needs its own entry.
	/// </summary>
	public static bool TryConvertValue(object value, out object result) {
		if(value == null) {
			result = null;
			return true;
		}
		Type lookupType;
		if(value is Enum) {
			lookupType = typeof(Enum);
		} else {
			lookupType = value.GetType();
		}
		if(JsonValue.ConversionMap.TryGetValue(lookupType, out var func)) {
			result = func(value);
			return true;
		}
		result = null;
		return false;
	}
	/// <summary>converts various .net types to json values</summary>
	public static object ConvertValue(object value, bool throwOnFail) {
		if(TryConvertValue(value, out object result)) {
			return result;
		}
		if(throwOnFail) {
			// The null case has already succeeded in TryConvertValue, so GetType is never called
			// on null here.
			Type type = value.GetType();
			throw new JsonTypeConversionException($"Could not convert type '{type.FullName}' to json value, consider adding a conversion function to JsonValue.ConversionMap.");
		}
		return null;
	}
	#endregion

	#region Streaming extensions
	public void WriteJson(IJsonWriter writer) {
		if(IsObject) {
			using(var obj = writer.WriteObject()) {
				foreach(var kvp in Pairs) {
					// skip undefined keys
					if(kvp.Value.IsRefNull()) {
						continue;
					}
					// write key and value
					writer.WriteKey(kvp.Key);
					kvp.Value.WriteJson(writer);
				}
			}
		} else if(IsArray) {
			using(var arr = writer.WriteArray()) {
				foreach(var item in Values) {
					// skip undefined keys
					if(item.IsRefNull()) {
						continue;
					}
					// write value
					item.WriteJson(writer);
				}
			}
		} else if(IsString) {
			writer.Write((string)this, null, true);
		} else if(IsBool) {
			writer.Write((bool)this);
		} else if(IsNull) {
			writer.WriteNull();
		} else if(IsDouble) {
			writer.WriteNumber((double)this);
		} else {
			// Reached for other wrapped objects, for example a non-string value kept by the object
			// constructor without conversion.
			throw new StreamingJsonTempException();
		}
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// A set of expected types keyed by object key or by array index. Adding the same key or index
	/// twice replaces the earlier type.
	/// </summary>
	public class Validation : IEnumerable<KeyValuePair<string,JsonType>>, System.Collections.IEnumerable, IEnumerable<KeyValuePair<int,JsonType>>
	{
		private Dictionary<string,JsonType> keys;
		private Dictionary<int,JsonType> indices;

		#region Constructors
		public Validation() {
			this.keys = new Dictionary<string,JsonType>(0);
			this.indices = new Dictionary<int,JsonType>(0);
		}
		#endregion

		#region Public Methods
		public void Add(string key, JsonType type) { // set key type
			this.keys[key] = type;
		}
		public void Add(int index, JsonType type) { // set index type
			this.indices[index] = type;
		}
		IEnumerator<KeyValuePair<string,JsonType>> IEnumerable<KeyValuePair<string,JsonType>>.GetEnumerator() {
			return this.keys.GetEnumerator();
		}
		/// <summary>
		/// The untyped enumerator yields the keys, or the indices only when there are no keys; a
		/// mix never shows up here.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			if(this.keys.Count > 0) {
				return this.keys.GetEnumerator();
			}
			return this.indices.GetEnumerator();
		}
		IEnumerator<KeyValuePair<int,JsonType>> IEnumerable<KeyValuePair<int,JsonType>>.GetEnumerator() {
			return this.indices.GetEnumerator();
		}
		#endregion

		#region Public Properties
		public IEnumerable<KeyValuePair<string,JsonType>> Keys {
			get {
				return this.keys;
			}
		}
		public IEnumerable<KeyValuePair<int,JsonType>> Indices {
			get {
				return this.indices;
			}
		}
		public bool HasKeys {
			get {
				return (this.keys.Count > 0);
			}
		}
		public bool HasIndices {
			get {
				return (this.indices.Count > 0);
			}
		}
		#endregion
	}
	#endregion
}

}
