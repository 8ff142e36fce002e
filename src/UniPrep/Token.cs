/*
 * One lexed item: its directive type, its text and its line. ToString formats these as "Type:
 * Value".
 */
using System;

namespace UniPrep
{
	public class Token
	{
		public string           Value;
		public DirectiveType    Type;
		public int              Line;


		public Token(DirectiveType type, string value, int lineNumber)
		{
			Type = type;
			Value = value;
			Line = lineNumber;
		}
		
		public override string ToString()
		{
			return string.Format("{0}: {1}", Type.ToStringInvariant(), Value);
		}
	}
}
