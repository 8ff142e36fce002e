/*
 * Tests the UniPrep preprocessor by running source strings through Preprocessor.PreprocessString
 * and comparing the returned text. The two helpers build a CompileArgs whose Defines hold the
 * requested names with null values, then preprocess with it. The cases cover plain text, define
 * and undef, nested conditionals, file inclusion from a temporary folder, comments, tool lines and
 * the messages thrown for misplaced directives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UniPrep;
using Xunit;

namespace Brivizo.Tests
{
    public class UniPrepTests
    {
        static CompileArgs Args(params string[] defined)
        {
            var args = new CompileArgs();
            foreach (var name in defined)
            {
                // A null value defines the name with no replacement text, which is enough for #if
                // tests.
                args.Defines[name] = null;
            }
            return args;
        }

        /// <summary>
        /// Each call builds fresh args, so a #define made inside one source cannot reach another
        /// call.
        /// </summary>
        static string Run(string source, params string[] defined)
        {
            return Preprocessor.PreprocessString(source, Args(defined));
        }

        [Fact]
        public void TextWithoutDirectivesPassesThrough()
        {
            // "#region" is not a directive word and "# if" has a space after the prefix: both are text.
            var source = "int a = 1;\n\n  x #if y\n#region r\n# if A\n";
            Assert.Equal(source, Run(source, "A", "x"));

            // Another prefix leaves "#" lines as text.
            var args = Args("A");
            // Under the "//" prefix, "//if A" holds because A is defined, and "#if A" is copied as
            // text.
            args.Prefix = "//";
            Assert.Equal("#if A\n", Preprocessor.PreprocessString("//if A\n#if A\n//endif\n", args));
        }

        [Fact]
        public void DefineUndefAndReplacement()
        {
            var args = Args();
            // Replacement works on whole words only: N inside parentheses becomes "5 + 1", but NN
            // and N_1 stay. FLAG has a null value and is left as written.
            args.Defines["W"] = "wide";
            var source =
                "#define N 5 + 1\n" +
                "#define FLAG\n" +
                "N NN N_1 (N) FLAG W\n" +
                "#undef N\n" +
                "N\n";
            Assert.Equal("5 + 1 NN N_1 (5 + 1) FLAG wide\nN\n", Preprocessor.PreprocessString(source, args));
            // The source's #define and #undef change the caller's Defines, which can be checked
            // after the run.
            Assert.False(args.Defines.ContainsKey("N"));
            Assert.True(args.Defines.ContainsKey("FLAG"));
            Assert.Null(args.Defines["FLAG"]);
        }

        [Fact]
        public void IfElseIfElseNested()
        {
            var source =
                "#if A\n" +
                "a\n" +
                "  #if B\n" +
                "ab\n" +
                "  #elseif !C\n" +
                "a-not-c\n" +
                "  #else\n" +
                "a-c\n" +
                "  #endif\n" +
                "#elseif A\n" +
                "never\n" +
                "#else\n" +
                "none\n" +
                "#endif\n" +
                "#define D\n" +
                "#if !D\n" +
                "no-d\n" +
                "#elseif D\n" +
                "d\n" +
                "#endif\n";
            // With only A defined, B fails and !C holds, giving "a-not-c". The outer #elseif A is
            // skipped because an earlier branch was taken. D is defined by the source itself, so
            // "d" appears in every run.
            Assert.Equal("a\na-not-c\nd\n", Run(source, "A"));
            Assert.Equal("a\nab\nd\n", Run(source, "A", "B"));
            Assert.Equal("a\na-c\nd\n", Run(source, "A", "C"));
            Assert.Equal("none\nd\n", Run(source));
        }

        [Fact]
        public void IncludeAndIncludeRaw()
        {
            var folder = Path.Combine(Path.GetTempPath(), "uniprep-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "inc.txt"), "#define V 7\n#comment in\nv=V\n");
                File.WriteAllText(Path.Combine(folder, "raw.txt"), "#if X\nV\n");
                var args = Args();
                args.IncludePath = folder;
                // #include preprocesses the file, dropping its #comment and replacing V with 7.
                // #includeraw copies the file unchanged, so its unclosed "#if X" is harmless.
                var output = Preprocessor.PreprocessString("#include inc.txt\nafter V\n#includeraw raw.txt\nend\n", args);
                // The define made inside the included file holds after it.
                Assert.Equal("v=7\nafter 7\n#if X\nV\nend\n", output);
            }
            finally
            {
                // This runs in finally, so the folder is removed even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CommentsVanishAndMisplacedDirectivesThrow()
        {
            Assert.Equal("a\nb\n", Run("#comment hidden\na\n#comment\nb\n"));
            // tool lines go to the output as written, without replacement.
            Assert.Equal("run A\n", Run("#define A 1\n#tool run A\n"));

            Assert.Equal("Unexpected directive EndIf", Assert.Throws<Exception>(() => Run("a\n#endif\n")).Message);
            Assert.Equal("Unexpected directive Else", Assert.Throws<Exception>(() => Run("#else\n")).Message);
            // An #if left open until the input ends is reported as EndOfFile, even after an #else.
            Assert.Equal("Unexpected directive EndOfFile", Assert.Throws<Exception>(() => Run("#if A\na\n")).Message);
            Assert.Equal("Unexpected directive EndOfFile", Assert.Throws<Exception>(() => Run("#if A\n#else\n")).Message);
            // A second #else where #endif is expected gives the type mismatch message instead.
            Assert.Equal("Expected type 'EndIf' but found type 'Else'.", Assert.Throws<Exception>(() => Run("#if A\n#else\n#else\n#endif\n")).Message);
        }
    }
}
