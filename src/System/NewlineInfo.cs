/*
 * Holds the start position and length of one newline.
 */
namespace System
{
	public readonly struct NewlineInfo
	{
		public readonly int StartIndex;
		public readonly int Length;

		public NewlineInfo(int start, int length)
		{
			StartIndex = start;
			Length = length;
		}
	}
}
