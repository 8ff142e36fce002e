namespace Brivizo
{
	/// <summary>
	/// An object that converts itself to and from a JsonValue.
	/// </summary>
	public interface IMappable
	{
		JsonValue ToJson();
		/// <summary>
		/// Returns a new object filled from the json value, boxed.
		/// </summary>
		object ObjectFromJson(JsonValue json);
	}

	/// <summary>
	/// An object of type T that converts itself to and from a JsonValue. ObjectFromJson is
	/// supplied from FromJson.
	/// </summary>
	public interface IMappable<T> : IMappable
	{
		T FromJson(JsonValue json);

		object IMappable.ObjectFromJson(JsonValue json) => FromJson(json);
	}
}
