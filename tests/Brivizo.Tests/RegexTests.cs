/*
 * Exercises the library's Regex wrapper and the command-line splitter through their public calls:
 * Exec and Test with and without the Global flag, how IgnoreCase and Multiline change anchors and
 * letter matching, and how CommandLineArguments.Parse treats quotes with and without escape
 * handling.
 */
using System;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests
{
    public class RegexTests
    {
        [Fact]
        public void ExecWithoutGlobalStartsOverEachTime()
        {
            var r = new Regex(@"([a-z])(\d)", RegexFlags.None);
            for (int n = 0; n < 2; n++)
            {
                // Without Global, every Exec starts at position 0 and LastIndex stays 0, so both
                // passes find "a1" at index 2.
                var m = r.Exec("x a1 b2");
                Assert.True(m.Success);
                Assert.Equal("a1", m.Value);
                Assert.Equal(2, m.Index);
                // Groups holds the whole match first, then each capture group in order.
                Assert.Equal(new[] { "a1", "a", "1" }, m.Groups);
                Assert.Equal(0, r.LastIndex);
            }

            var none = r.Exec("no digits");
            Assert.False(none.Success);
            // A failed Exec reports Index -1, and Test fails on "A1" because [a-z] is
            // case-sensitive without IgnoreCase.
            Assert.Equal(-1, none.Index);
            Assert.False(r.Test("A1"));
        }

        [Fact]
        public void ExecWithGlobalMovesLastIndex()
        {
            var r = new Regex(@"\d+", RegexFlags.Global);
            var m = r.Exec("12 ab 345");
            Assert.Equal("12", m.Value);
            // With Global, LastIndex becomes match index plus length: "12" at 0 with length 2
            // gives 2, and the next search from 2 finds "345" at 6, giving 6 + 3 = 9.
            Assert.Equal(2, r.LastIndex);
            m = r.Exec("12 ab 345");
            Assert.Equal("345", m.Value);
            Assert.Equal(6, m.Index);
            Assert.Equal(9, r.LastIndex);
            // Past the last match Exec fails and LastIndex goes back to 0, so the search restarts.
            Assert.False(r.Exec("12 ab 345").Success);
            Assert.Equal(0, r.LastIndex);
            Assert.Equal("12", r.Exec("12 ab 345").Value);
            // A LastIndex past the end of a shorter input fails the search too.
            Assert.False(r.Exec("1").Success);
            Assert.Equal(0, r.LastIndex);
        }

        [Fact]
        public void IgnoreCaseAndMultiline()
        {
            // Without Multiline, ^ and $ anchor the whole input, so the middle line "b" cannot
            // match.
            Assert.False(new Regex("^b$", RegexFlags.None).Test("a\nb\nc"));
            Assert.True(new Regex("^b$", RegexFlags.Multiline).Test("a\nb\nc"));
            Assert.False(new Regex("^b$", RegexFlags.Multiline).Test("a\nB\nc"));
            Assert.True(new Regex("^b$", RegexFlags.Multiline | RegexFlags.IgnoreCase).Test("a\nB\nc"));
            // Value is taken from the input, so it keeps the input's casing "Ab".
            Assert.Equal("Ab", new Regex("ab", RegexFlags.IgnoreCase).Exec("xAb").Value);
        }

        [Fact]
        public void ParseCommandLine()
        {
            var line = "copy \"a b\" \"say \\\"hi\\\"\" end";
            Assert.Equal(new[] { "copy", "a b", "say \"hi\"", "end" }, CommandLineArguments.Parse(true, line));
            // Without escapes a backslash-quote closes the quoted part.
            Assert.Equal(new[] { "copy", "a b", "say \\", "hi\\\"\"", "end" }, CommandLineArguments.Parse(line));
            // Empty or whitespace-only input gives no arguments, not one empty argument.
            Assert.Empty(CommandLineArguments.Parse(""));
            Assert.Empty(CommandLineArguments.Parse(true, "   "));
        }
    }
}
