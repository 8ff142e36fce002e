using System;

namespace Brivizo.Text
{
	/// <summary>
	/// Wrapper for the Brivizo's divisions of words as they appear in text files.
	/// </summary>
	public readonly struct Word
	{
		public readonly string Text;
		public readonly int Index;
		public readonly int Length;
		public readonly WordType Type;

		/// <summary>
		/// Constructs a brivizo word. The index and length are exposed to public so it can be used,
		/// for instance, in optimized word parsers.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="index"></param>
		/// <param name="length"></param>
		/// <param name="type"></param>
		public Word(string text, int index, int length, WordType type)
		{
			Text = text;
			Index = index;
			Length = length;
			Type = type;
		}

		public override string ToString() { return Value; }
		/// <summary>
		/// A new substring is made on every read. Text must be non-null and Index..Index+Length
		/// must lie inside it.
		/// </summary>
		public string Value { get { return Text.Substring(Index, Length); } }
	}
}
