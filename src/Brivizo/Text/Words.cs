/*
 * Splits text into runs: GetMatches scans the text once and records the length of each run, and
 * SplitInto walks those lengths from the start of the string, classifying each run by its first
 * character as newline, whitespace, kana or word. Markup tags that Markup.Read recognises are
 * skipped whole, so they stay inside the surrounding run. The lengths live in a per-thread list
 * reused on every call, so a result from GetMatches is only valid until the next call on the same
 * thread.
 */
using System;
using System.Collections.Generic;

namespace Brivizo.Text
{
    public static class Words
    {
        [System.ThreadStatic]
        private static List<int> _matches;
        private static List<int> matches
        {
            get { return _matches ?? (_matches = new List<int>()); }
        }

        public static void SplitInto(string text, List<Word> list, bool allowMarkup = true)
        {
            list.Clear();
            if (text == null)
                return;
            var start = 0;
            foreach (var length in GetMatches(text, allowMarkup))
            {
                // A \r\n pair arrives as one run of length 2 and is kept whole as a single Newline
                // word.
                if (text[start] == '\n' || text[start] == '\r')
                    list.Add(new Word(text, start, length, WordType.Newline));
                else if (text[start] == ' ' || text[start] == '\t')
                    list.Add(new Word(text, start, 1, WordType.Whitespace));
                else if (text[start].IsKana())
                    list.Add(new Word(text, start, 1, WordType.Kana));
                else
                    list.Add(new Word(text, start, length, WordType.Word));
                start += length;
            }
        }

        private static List<int> GetMatches(string text, bool allowMarkup)
        {
            // Clearing through the property empties the same per-thread list held in the local,
            // which discards earlier results from this thread.
            var matches = Words.matches;
            Words.matches.Clear();
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (allowMarkup && c == Markup.StartChar)
                {
                    var tag = Markup.Read(text, i);
                    if (tag != null)
                    {
                        // This jumps to the tag's last character and the loop's i++ moves past it;
                        // start is left alone, so the tag joins the current run.
                        i += tag.Length - 1;
                        continue;
                    }
                }
                switch (c)
                {
                    case '\r':
                        if (i - start > 0)
                            matches.Add(i - start);
                        if (i + 1 < text.Length && text[i + 1] == '\n')
                        {
                            matches.Add(2);
                            i++;
                        }
                        else
                            matches.Add(1);
                        start = i + 1;
                        break;
                    case '\n':
                    case '\t':
                    case ' ':
                    // A hyphen ends the preceding run and stands as its own one-character run,
                    // which gives a break point after a hyphen. The ideographic space is kana and
                    // is split off by the check below.
                    case '-':
                        if (i - start > 0)
                            matches.Add(i - start);
                        matches.Add(1);
                        start = i + 1;
                        break;
                }
                // Each kana character closes the pending run and becomes a run of length 1, so two
                // letters followed by two kana give the lengths 2, 1, 1.
                if (c.IsKana())
                {
                    if (i - start > 0)
                        matches.Add(i - start);
                    matches.Add(1);
                    start = i + 1;
                }
            }
            // Whatever follows the last break becomes the final run; for "ab cd" the lengths are
            // 2, 1, 2.
            if (text.Length - start > 0)
                matches.Add(text.Length - start);
            return matches;
        }
    }
}
