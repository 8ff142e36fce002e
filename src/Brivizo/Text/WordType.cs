namespace Brivizo.Text
{
	/// <summary>
	/// Kind of a Word as Words.SplitInto divides text.
	/// </summary>
	public enum WordType
	{
		Word,
		Whitespace,
		Newline,
		Kana
	}
}
