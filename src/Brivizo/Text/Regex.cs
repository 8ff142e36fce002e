using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brivizo.Gui;

namespace Brivizo.Text
{
	/// <summary>
	/// A RegExp-like .NET <see cref="Regex" /> wrapper focused on simple paradigm
	/// and direct exposure of flags.
	/// </summary>
	public class Regex
	{
		System.Text.RegularExpressions.Regex regex;
		bool global;

		/// <summary>
		/// The number of searched characters (for use with global/Exec).
		/// </summary>
		public int LastIndex { get; set; }

		/// <summary>
		/// Constructs a RegExp-like <see cref="Regex" /> with the specified <see cref="RegexFlags" />.
		/// </summary>
		/// <param name="pattern"></param>
		/// <param name="flags"></param>
		public Regex(string pattern, RegexFlags flags)
		{ regex = new System.Text.RegularExpressions.Regex(pattern, (
				RegexOptions.CultureInvariant |
				((flags & RegexFlags.IgnoreCase) == 0 ? 0 : RegexOptions.IgnoreCase) |
				((flags &    RegexFlags.Multiline) == 0 ? 0 : RegexOptions.Multiline)
			));
			// Only Global changes Exec; IgnoreCase and Multiline map straight onto .NET options.
			// CultureInvariant is always added.
			global = ((flags & RegexFlags.Global) != 0);
		}

		/// <summary>
		/// Turn the regular expression into a compiled (faster) regular expression, via .NETs
		/// <see cref="RegexOptions.Compiled" /> flag.
		/// </summary>
		public void Compile()
		{ regex = new System.Text.RegularExpressions.Regex(regex.ToString(), regex.Options | RegexOptions.Compiled); }

		/// <summary>
		/// Returns a <see cref="Match" /> with the match starting at <see cref="LastIndex" />.
		///
		/// If the <see cref="RegexFlags.Global" /> flag is (not) set, the LastIndex is
		/// (not) consumed.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public Match Exec(string input)
		{
			System.Text.RegularExpressions.Match match;
			if (global)
			{
				match = LastIndex > input.Length ? System.Text.RegularExpressions.Match.Empty : regex.Match(input, LastIndex);
				// The next Exec continues after this match. On failure .NET reports Index 0 and
				// Length 0, as does Match.Empty for a LastIndex past the end of input, so LastIndex
				// goes back to 0, like RegExp. An empty match leaves LastIndex where it was, so
				// repeated calls return the same match.
				LastIndex = match.Index + match.Length;
			}
			else
			{
				// Without Global, every Exec searches the whole input from the start and leaves
				// LastIndex at 0.
				LastIndex = 0;
				match = regex.Match(input);
			}

			if (!match.Success)
			{ return new Match(-1, null); }

			return new Match(match);
		}

		/// <summary>
		/// Returns true if there is a match.
		///
		/// See <see cref="Exec(string)" /> for more information.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public bool Test(string input)
		{ return Exec(input).Success; }

		/// <summary>
		/// Returns an enumerable, iterating through all matches inside a block of text.
		///
		/// When using this function, <see cref="LastIndex" /> is directly reset to 0.
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public IEnumerable<Match> Match(string input)
		{
			// LastIndex is cleared when enumeration starts, not when Match is called, because this
			// is an iterator; regex.Matches does not use it.
			LastIndex = 0;
			foreach (System.Text.RegularExpressions.Match match in regex.Matches(input))
			{ yield return new Match(match); }
		}

		/// <summary>
		/// Retrieves the <see cref="Regex" />-source code string.
		/// </summary>
		public string Source
		{ get { return regex.ToString(); } }

		/// <summary>
		/// Returns a copy of the text with all matches removed,
		/// which is the same as replacing with <see cref="ReplaceEmpty(Match)" />
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public string Remove(string input)
		{ return Replace(input, ReplaceEmpty); }
		/// <summary>
		/// A null result is treated as "append nothing" by Replace.
		/// </summary>
		private string ReplaceEmpty(Match match) { return null; }

		/// <summary>
		/// Returns a copy of the text with all matches replace with the text returned by
		/// the replacer function.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="replacer"></param>
		/// <returns></returns>
		public string Replace(string input, Func<Match, string> replacer)
		{
			StringBuilder ret = new StringBuilder();

			int lastIndex = 0;
			foreach (var match in Match(input))
			{
				if (match.Index > lastIndex)
				{ ret.Append(input.Substring(lastIndex, (match.Index) - lastIndex)); }
				// Matches are in order and don't overlap, so text between them is copied
				// unchanged; an empty match copies nothing and replaces nothing.
				lastIndex = match.Index + match.Length;

				string rep = replacer(match);
				if (!rep.IsNullOrEmpty())
				{ ret.Append(rep); }
			}

			if (input.Length - lastIndex > 0)
			{ ret.Append(input.Substring(lastIndex, input.Length - lastIndex)); }

			return ret.ToString();
		}
	}
}
