/*
 * Checks the inline rich-text markup, where each tag is written into an ordinary string as a start
 * char, a type char and, for colour and size, a payload. The tests build tags with Markup's
 * factory methods and read them back with Read and ReadAll. They convert between caret codes,
 * plain strings, HTML and RTF, and check how Formatting applies tags against its base values. Word
 * splitting, TextAlign parsing and FlowCompilerState indentation are also covered. Each test
 * builds its own input and shares only the two colour constants.
 */
using System;
using System.IO;
using System.Linq;
using Brivizo.Gui;
using Brivizo.Gui.FlowLang;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Red is used as a tag colour and Blue as a base formatting colour, so the two are easy to
        /// tell apart in the HTML and RTF output.
        /// </summary>
        static readonly Color Red = new Color(255, 0, 0);
        static readonly Color Blue = new Color(0, 0, 255);

        [Fact]
        public void BuildAndReadTags()
        {
            // Each tag is the start char followed by its type char; resets add bit 64.
            Assert.Equal("\u0006\u0001", Markup.Bold());
            Assert.Equal("\u0006\u0041", Markup.Bold(true));
            Assert.Equal("\u0006\u0002", Markup.Italic());
            Assert.Equal("\u0006\u0044", Markup.Underline(true));
            // Colour and size without an argument are resets of their type: Color() is type 8 with
            // bit 64 (0x48), and Size() is type 0x10 with bit 64 (0x50). Reset alone is type 0.
            Assert.Equal("\u0006\u0048", Markup.Color());
            Assert.Equal("\u0006\u0050", Markup.Size());
            Assert.Equal("\u0006\u0000", Markup.Reset);

            // a(0) bold(1-2) colour(3-8) b(9) size(10-13) italic reset(14-15) c(16)
            var s = "a" + Markup.Bold() + Markup.Color(Red) + "b" + Markup.Size(12.5) + Markup.Italic(true) + "c";
            // From the index layout above, the colour tag spans six chars (two header chars and
            // four payload chars) and the size tag spans four. ReadAll must skip each payload to
            // land on the next tag.
            var tags = Markup.ReadAll(s);
            Assert.Equal(new[] { MarkupType.Bold, MarkupType.Color, MarkupType.Size, MarkupType.Italic | MarkupType.Reset },
                tags.Select(t => t.Type));
            Assert.Equal(new[] { 1, 3, 10, 14 }, tags.Select(t => t.Index));
            Assert.Equal(Red, tags[1].Color);
            Assert.Equal(12.5, tags[2].Size);
            // An italic reset reads as a tag with both the Reset and Italic flags set, while its
            // Bold flag stays clear.
            Assert.True(tags[3].Reset && tags[3].Italic && !tags[3].Bold);
            Assert.True(Markup.Read(Markup.Reset).ResetAll);
            // Size round-trips both 12.5 and 300 exactly through its two-char payload.
            Assert.Equal(300, Markup.Read(Markup.Size(300)).Size);
            Assert.True(Markup.Read(Markup.Color()).IsColor && Markup.Read(Markup.Color()).Reset);
            // Text that does not start with the start char is not a tag, so Read returns null.
            Assert.Null(Markup.Read("x"));

            // Only 'a', 'b' and 'c' are visible text, so the length without markup is 3.
            Assert.Equal(3, Markup.NoMarkupLength(s));
            // Index 5 falls inside the colour tag (3 to 8), so IsMarkup reports the tag that
            // contains it.
            Assert.True(Markup.IsMarkup(s, 5, out var tag));
            Assert.Equal(MarkupType.Color, tag.Type);
            Assert.False(Markup.IsMarkup(s, 0, out tag));
            Assert.Null(tag);

            // A character index maps to where its preceding tags begin; a markup index maps to the
            // character before it.
            Assert.Equal(1, Markup.CharacterToIndex(s, 1));
            Assert.Equal(10, Markup.CharacterToIndex(s, 2));
            // A character number past the three visible chars maps to the end of the string.
            Assert.Equal(s.Length, Markup.CharacterToIndex(s, 9));
            // Index 5 is inside the colour tag, so it maps back to 'a', which is character 0.
            // Index 9 is the plain 'b', so it maps to its own character number, 1.
            Assert.Equal(0, Markup.IndexToCharacter(s, 5));
            Assert.Equal(1, Markup.IndexToCharacter(s, 9));
        }

        [Fact]
        public void IsMarkupEndsWithTheTag()
        {
            // "a" + bold (1-2) + "bc": the plain 'b' just after the tag is not markup.
            var s = Markup.ToCode("a^mbbc");
            // Index 2 is the tag's type char and still counts as markup, even though the next char
            // is the same letter 'b'.
            Assert.True(Markup.IsMarkup(s, 2, out _));
            Assert.False(Markup.IsMarkup(s, 3, out _));
        }

        [Fact]
        public void ReadAllStepsOverPayloadThatLooksLikeATag()
        {
            // A red channel of 13 is written as char 6, the start char, followed by a green of 0.
            var s = "x" + Markup.Color(13, 0, 0, 255) + "y";
            // The payload char that equals the start char is not read as a second tag.
            Assert.Single(Markup.ReadAll(s));
            // ToText writes the colour tag back in its ^mc hex form and leaves 'x' and 'y'
            // unchanged.
            Assert.Equal("x^mc0C0000FFy", Markup.ToText(s));
        }

        [Fact]
        public void CodesToMarkupAndBack()
        {
            // In the caret code, a lowercase letter after ^m opens a style, the uppercase letter
            // resets it, ^mr resets everything and ^^ escapes a caret. The colour takes eight hex
            // digits and the size takes four digits.
            var code = Markup.ToCode("^mbB^mBn^mi^mu^mIU^mr^mcFF0000FF!^ms0012^mS^^x");
            Assert.Equal(Markup.Bold() + "B" + Markup.Bold(true) + "n" + Markup.Italic() + Markup.Underline()
                + Markup.Italic(true) + "U" + Markup.Reset + Markup.Color(Red) + "!" + Markup.Size(12) + Markup.Size()
                + "^x", code);
            // Remove drops every tag and keeps all other text, including the unescaped "^x".
            Assert.Equal("BnU!^x", Markup.Remove(code));
            // ToText writes each tag in the same letter form it came from, and writes the escaped
            // caret as a single '^'.
            Assert.Equal("^mbB^mBn^mi^mu^mIU^mr^mcFF0000FF!^ms0012^mS^x", Markup.ToText(code));

            // MarkupTag.ToCode writes each tag back as it was read.
            foreach (var t in new[] { Markup.Bold(true), Markup.Underline(), Markup.Reset, Markup.Color(Red), Markup.Color(), Markup.Size(12.5), Markup.Size(300) })
            {
                Assert.Equal(t, Markup.Read(t).ToCode());
            }
            // A single tag that combines the BoldItalic and Reset flags also round-trips
            // unchanged.
            Assert.Equal(Markup.Write(MarkupType.BoldItalic | MarkupType.Reset), Markup.Read(Markup.Write(MarkupType.BoldItalic | MarkupType.Reset)).ToCode());
        }

        [Fact]
        public void CodeFormsAndEdges()
        {
            // The "^mxNN" form takes a hex type code and consumes its digits.
            Assert.Equal(Markup.Bold() + "X", Markup.ToCode("^mx01X"));
            Assert.Equal(Markup.Underline(true) + "X", Markup.ToCode("^mx44X"));
            Assert.Equal(Markup.Color(Red) + "X", Markup.ToCode("^mx08FF0000FFX"));
            // The size payload in the x form is written as the number "12.0".
            Assert.Equal(Markup.Size(12) + "X", Markup.ToCode("^mx1012.0X"));
            // An escaped caret at the very end, a lone trailing caret, a short or bad payload.
            Assert.Equal("ab^", Markup.ToCode("ab^^"));
            Assert.Equal("a^", Markup.ToCode("a^"));
            // A colour with only four hex digits, or with non-hex digits, is left as literal text
            // rather than becoming a tag.
            Assert.Equal("^mcFF00", Markup.ToCode("^mcFF00"));
            Assert.Equal("^mcGG0000FF", Markup.ToCode("^mcGG0000FF"));
            // An unknown type letter such as 'q' is also kept as text.
            Assert.Equal("^mq", Markup.ToCode("^mq"));
            // maxSize caps the size.
            Assert.Equal(Markup.Size(24), Markup.ToCode("^ms0040", 24));
        }

        [Fact]
        public void ToHtmlAndRtf()
        {
            // Without formatting, tags still open at the end of the string are closed in reverse
            // order.
            Assert.Equal("<b><i>X</i></b>", Markup.ToHtml(Markup.Bold() + Markup.Italic() + "X"));

            var f = new Formatting(true);
            // The base formatting is size 10 with the four flags off and Blue as the colour. HTML
            // and RTF output both emit it before the text.
            f.SetParams(10, false, false, false, false, Blue);
            var s = "a<{" + Markup.Bold() + "b" + Markup.Bold(true) + Markup.Italic() + Markup.Underline() + "u"
                + Markup.Underline(true) + Markup.Italic(true) + "\n" + Markup.Size(12) + "c" + Markup.Color(Red) + "d";

            // The base alignment, size and colour wrap everything. '<' becomes &lt;, the newline
            // becomes <br>, and the 12pt font opened by the size tag is closed before the base
            // spans.
            Assert.Equal("<div style=\"text-align: center\"><font style=\"font-size: 10pt\"><span style=\"color: #0000FF\">"
                + "a&lt;{<b>b</b><i><u>u</u></i><br><font style=\"font-size: 12pt\">c<span style=\"color: #FF0000\">d</span></font>"
                + "</span></font></div>", Markup.ToHtml(s, f, TextAlign.Center));

            var nl = Environment.NewLine;
            // The RTF colour table numbers Blue as 1 (base) and Red as 2 (tag), and \cfN refers to
            // those numbers. Font size is in half-points, so 10 becomes \fs20 and 12 becomes
            // \fs24. '{' is escaped, a newline becomes \line, and TopRight becomes \qr.
            Assert.Equal("{\\rtf1\\ansi\\deff0" + nl + "{\\colortbl ;\\red0\\green0\\blue255;\\red255\\green0\\blue0;}" + nl
                + "\\qr \\fs20 \\cf1 a<\\{\\b b\\b0 \\i \\ul u\\ul0 \\i0 \\line \\fs24 c\\cf2 d\\par" + nl + "}", Markup.ToRtf(s, f, TextAlign.TopRight));

            // Without formatting the colour table has only the tag colours and a reset goes to auto.
            Assert.Equal("{\\rtf1\\ansi\\deff0" + nl + "{\\colortbl ;\\red255\\green0\\blue0;}" + nl + "\\cf1 x\\cf0 y}",
                Markup.ToRtf(Markup.Color(Red) + "x" + Markup.Color() + "y"));
        }

        [Fact]
        public void ResetsSwitchOffWhatWasOn()
        {
            // A single reset tag carrying both flags closes both the <b> and the <i>, so "Y" is
            // unstyled.
            Assert.Equal("<b><i>X</i></b>Y",
                Markup.ToHtml(Markup.Write(MarkupType.BoldItalic) + "X" + Markup.Write(MarkupType.BoldItalic | MarkupType.Reset) + "Y"));
            // Without base formatting, a full reset switches off bold, italic, underline and
            // colour, with colour going back to \cf0.
            Assert.EndsWith("\\b a\\b0 \\i0 \\ul0 \\cf0 b}", Markup.ToRtf(Markup.Bold() + "a" + Markup.Reset + "b"));
            var u = new Formatting(true);
            u.SetParams(10, false, false, true, false, null);
            Assert.EndsWith("\\ul \\fs20 \\cf0 a\\b0 \\i0 \\ul \\fs20 \\cf0 b}", Markup.ToRtf("a" + Markup.Reset + "b", u));
        }

        [Fact]
        public void LocalizableHtmlBothWays()
        {
            var html = Markup.ToLocalizableHtml("1<2" + Markup.Bold() + "b\nc");
            // Localizable HTML escapes '<', turns "\n" into "\r\n" and closes the open bold at the
            // end.
            Assert.Equal("1&lt;2<b>b\r\nc</b>", html);
            // Converting back gives caret codes, with an explicit ^mB for the closing tag.
            Assert.Equal("1<2^mbb\r\nc^mB", Markup.FromLocalizableHtml(html));

            var fromHtml = Markup.FromLocalizableHtml("<b>a<strong>b</strong></b> &lt;1&amp;2 ^ <em>i</em>"
                + "<span style=\"color: #FF0000; font-size: 12pt\">r</span>");
            // <strong> counts as <b>, so the nested pair adds no second bold. <em> becomes italic,
            // entities are decoded and a literal '^' is escaped as ^^. The span's style becomes a
            // size code and a colour code, each closed at the end of the span.
            Assert.Equal("^mbab^mB <1&2 ^^ ^mii^mI^ms0012^mcFF0000FFr^mS^mC", fromHtml);
            Assert.Equal("ab <1&2 ^ ir", Markup.Remove(Markup.ToCode(fromHtml)));
            // A 0pt font size produces no size code, and the span's text is kept.
            Assert.Equal("x", Markup.FromLocalizableHtml("<span style=\"font-size: 0pt\">x</span>"));
        }

        [Fact]
        public void SplitIntoWords()
        {
            var list = new System.Collections.Generic.List<Word>();
            // A tag stays attached to the word after it and a hyphen is its own word. "\r\n" forms
            // one Newline. Each kana is a separate Kana word, and the ideographic space next to
            // them is also typed Kana.
            Words.SplitInto("Hi " + Markup.Bold() + "bold-x\r\nかな\u3000ab\tc", list);
            Assert.Equal(new[] { "Hi", " ", "\u0006\u0001bold", "-", "x", "\r\n", "か", "な", "\u3000", "ab", "\t", "c" },
                list.Select(w => w.Value));
            Assert.Equal(new[] { WordType.Word, WordType.Whitespace, WordType.Word, WordType.Word, WordType.Word, WordType.Newline,
                WordType.Kana, WordType.Kana, WordType.Kana, WordType.Word, WordType.Whitespace, WordType.Word },
                list.Select(w => w.Type));

            // The list is replaced on each call rather than appended to, so only these three words
            // remain. A null input leaves the list empty.
            Words.SplitInto("ab\u3000cd", list);
            Assert.Equal(new[] { "ab", "\u3000", "cd" }, list.Select(w => w.Value));
            Words.SplitInto(null, list);
            Assert.Empty(list);
        }

        [Fact]
        public void ParseTextAlign()
        {
            // The string converts implicitly to TextAlign, and ToString writes the horizontal part
            // first, then the vertical part.
            TextAlign a = "right, bottom";
            Assert.Equal(TextAlign.BottomRight, a);
            Assert.Equal("right, bottom", a.ToString());
            // Input is trimmed and matched regardless of case. A single horizontal word keeps the
            // top alignment, and a single vertical word keeps the left alignment.
            Assert.Equal(TextAlign.Center, TextAlign.Parse(" Center "));
            Assert.Equal(TextAlign.TopRight, TextAlign.Parse("right"));
            Assert.Equal(TextAlign.BottomLeft, TextAlign.Parse("bottom"));
            Assert.Equal(new TextAlign(HAlign.Center, VAlign.Top), TextAlign.Parse("center,top"));
            Assert.Equal(new TextAlign(HAlign.Left, VAlign.Center), TextAlign.Parse("middle, center"));
            // Three parts, or an empty string, fall back to TopLeft.
            Assert.Equal(TextAlign.TopLeft, TextAlign.Parse("a, b, c"));
            Assert.Equal(TextAlign.TopLeft, TextAlign.Parse(""));
        }

        [Fact]
        public void FormattingFollowsMarkup()
        {
            var f = new Formatting(true);
            f.SetParams(10, false, false, false, true, Blue);
            // The colour has alpha 128. Formatting stores the tag's premultiplied colour rather
            // than the raw one.
            var colour = Markup.Read(Markup.Color(new Color(255, 0, 0, 128)));
            f.ApplyMarkup(Markup.Read(Markup.Write(MarkupType.BoldUnderline)));
            f.ApplyMarkup(Markup.Read(Markup.Size(14)));
            f.ApplyMarkup(colour);
            // Kerning comes from SetParams and is not changed by any of the tags.
            Assert.True(f.Bold && f.Underline && !f.Italic && f.Kerning);
            Assert.Equal(14, f.Size);
            Assert.Equal(colour.Premultiplied, f.Color);

            // The clone is independent: clearing its Bold leaves the original bold, and it keeps
            // the current size 14 along with the base size 10.
            var c = f.Clone();
            c.Bold = false;
            Assert.True(f.Bold);
            Assert.True(c.Underline);
            Assert.Equal(14, c.Size);
            Assert.Equal(10, c.BaseSize);

            // Each reset returns its states to the base values.
            f.ApplyMarkup(Markup.Read(Markup.Bold(true)));
            f.ApplyMarkup(Markup.Read(Markup.Size()));
            f.ApplyMarkup(Markup.Read(Markup.Color()));
            Assert.True(!f.Bold && f.Underline);
            Assert.Equal(10, f.Size);
            Assert.Equal(Blue, f.Color);
            f.ApplyMarkup(Markup.Read(Markup.Italic()));
            // The full reset clears italic and underline because both are off in the base
            // formatting.
            f.ApplyMarkup(Markup.Read(Markup.Reset));
            Assert.False(f.Italic || f.Underline);

            // With formatting off only SetParams changes anything, and Clone makes a copy.
            var off = new Formatting(false);
            off.SetParams(12, true, false, false, false, null);
            off.ApplyMarkup(Markup.Read(Markup.Italic()));
            off.Bold = false;
            off.Reset();
            Assert.True(off.Bold && !off.Italic);
            Assert.Equal(12, off.Size);
            Assert.NotSame(off, off.Clone());
        }

        [Fact]
        public void FlowCompilerStateIndents()
        {
            var writer = new StringWriter();
            // The constructor argument is not used in the output.
            var state = new FlowCompilerState("Widget") { Writer = writer };
            state.WriteLine("a");
            state.Indent();
            state.WriteLine("b {0}", 1);
            state.Indent();
            state.WriteLine("c");
            state.Deindent();
            state.Deindent();
            // The third Deindent has no level left to remove, so "d" is written with no indent.
            state.Deindent();
            state.WriteLine("d");
            // Each level indents four spaces, and WriteLine uses the platform line ending.
            Assert.Equal("a\n    b 1\n        c\nd\n".Replace("\n", Environment.NewLine), writer.ToString());
        }
    }
}
