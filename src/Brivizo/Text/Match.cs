using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Brivizo.Text
{
	/// <summary>
	/// A match of Brivizo's custom <see cref="Regex" />.
	/// </summary>
	public readonly struct Match
	{
		/// <summary>
		/// Indicates whether the match was successful.
		/// </summary>
		public readonly bool Success;
		/// <summary>
		/// The whole match (generally a single word).
		/// </summary>
		public readonly string Value;
		/// <summary>
		/// The matching groups inside the match.
		/// </summary>
		public readonly string[] Groups;
		/// <summary>
		/// The index of the match.
		/// </summary>
		public readonly int Index;
		/// <summary>
		/// The length of the match (equal to .Value.Length).
		/// </summary>
		public readonly int Length;

		/// <summary>
		/// Construct a brivizo match from a .NET match.
		/// </summary>
		/// <param name="match"></param>
		public Match(System.Text.RegularExpressions.Match match)
		{
			// A failed or null match is normalised to Index -1, no groups and a null Value, so
			// callers only need to check Success.
			if (match == null || !match.Success)
			{
				Success = false;
				Groups = new string[0];
				Index = -1;
				Length = 0;
				Value = null;
				return;
			}

			Value = match.Value;
			Index = match.Index;
			Length = Value.Length;

			// Group 0 is the whole match; captured groups follow in .NET order. A group that
			// didn't participate gives an empty string.
			Groups = new string[match.Groups.Count];
			for (int i = 0; i < Groups.Length; i++)
			{ Groups[i] = match.Groups[i].Value; }

			Success = true;
		}

		/// <summary>
		/// Construct a brivizo match from manual match results (not meant for public use).
		/// </summary>
		/// <param name="index"></param>
		/// <param name="results"></param>
		public Match(int index, string[] results)
		{
			// results[0] is taken as the whole match, and the array is kept as Groups without a
			// copy.
			if (results == null || results.Length == 0)
			{
				Success = false;
				Groups = new string[0];
				Index = -1;
				Length = 0;
				Value = null;
				return;
			}

			Value = results[0];
			Index = index;
			Length = Value.Length;

			Groups = results;

			Success = true;
		}

		// Matches can be used in place of strings when required
		/// <summary>
		/// Converts the match into the matched string (Match.Value).
		/// </summary>
		/// <param name="match"></param>
		public static implicit operator String(Match match) => match.Value;
	}
}
