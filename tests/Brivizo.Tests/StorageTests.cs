/*
 * Tests the persistent key-value store: static LocalStorage calls, scoped Storage instances,
 * values stored with a header of type and encoding, raw access that skips the header, path
 * normalization, and the Linux platform provider. All tests share one collection fixture, so they
 * see the same temporary data directory and the same database. Because one test clears the whole
 * store, each test writes every value it later reads. The last test changes HOME, PATH and
 * XDG_DATA_HOME for the whole process, and restores them in a finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using Brivizo.IO;
using Brivizo.Text;
using Xunit;

namespace Brivizo.Tests
{
    /// <summary>
    /// WebStorage.Storage is opened once per process, so every storage test shares one temporary
    /// XDG_DATA_HOME, set before the first use and removed after the last test.
    /// </summary>
    public sealed class StorageFolder : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each run gets its own directory
        /// under the temp folder.
        /// </summary>
        public readonly string DataHome = Path.Combine(Path.GetTempPath(), "brivizo-storage-" + Guid.NewGuid().ToString("N"));

        public StorageFolder()
        {
            Directory.CreateDirectory(DataHome);
            // The platform provider reads this variable when it picks the storage directory, as
            // PlatformProvider checks with GetStoragePath.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }

        /// <summary>
        /// The recursive delete also removes the database file written beneath the directory.
        /// </summary>
        public void Dispose() => Directory.Delete(DataHome, true);
    }

    /// <summary>
    /// Parallel runs are turned off because these tests change process-wide environment variables
    /// that other collections might read.
    /// </summary>
    [CollectionDefinition("Storage", DisableParallelization = true)]
    public class StorageCollection : ICollectionFixture<StorageFolder> { }

    [Collection("Storage")]
    public class StorageTests
    {
        readonly StorageFolder folder;

        public StorageTests(StorageFolder folder) => this.folder = folder;

        /// <summary>
        /// The host's friendly name without its extension is the folder under the data home where
        /// the database is kept.
        /// </summary>
        static readonly string AppName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);

        [Fact]
        public void WriteAndReadTextInEachEncoding()
        {
            // The non-ASCII letters and check mark test the round trip of each encoding, and the
            // 150 repeated characters give the LZ encodings something to compress.
            var text = "héllo wörld ✓ " + string.Concat(Enumerable.Repeat("abc", 50));
            foreach (var encoding in new[] { StorageEncoding.None, StorageEncoding.LZStringBase64, StorageEncoding.LZStringBase64Uri })
            {
                LocalStorage.Write("text/" + encoding, text, encoding);
                // "/text/./x" normalizes to "text/x", so a read with a leading slash and a "."
                // segment finds the key that was written.
                Assert.Equal(text, LocalStorage.ReadText("/text/./" + encoding));
                // The header holds the type (Text = 1) and the encoding as one hex digit each.
                Assert.Equal("1" + (int)encoding, LocalStorage.ReadRaw("text/" + encoding).Substring(0, 2));
            }
            // The LZStringBase64 payload after the two-character header differs from the input,
            // which shows the encoding is really applied.
            Assert.NotEqual(text, LocalStorage.ReadRaw("text/LZStringBase64").Substring(2));
            LocalStorage.Write("text/plain", "");
            Assert.Equal("", LocalStorage.ReadText("text/plain"));

            // LZStringUTF16 is refused with InvalidOperationException, and the next line checks
            // that nothing was stored.
            Assert.Throws<InvalidOperationException>(() => LocalStorage.Write("text/utf16", text, StorageEncoding.LZStringUTF16));
            Assert.False(LocalStorage.Contains("text/utf16"));
            Assert.Throws<StorageException>(() => LocalStorage.ReadText("text/missing"));
        }

        [Fact]
        public void BinaryAndObjectsRoundTripAndWrongTypeIsRefused()
        {
            // The bytes 0 and 255 cover both ends of the byte range.
            var data = new BinaryData(new byte[] { 0, 1, 2, 254, 255 });
            LocalStorage.Write("typed/bin", data);
            Assert.Equal(data.Data, LocalStorage.ReadBinary("typed/bin").Data);

            // WriteObject stores the object's JSON; ReadObject gives it back as a new value, into a
            // variable, or through a property's getter and setter.
            var point = new Point(-3, 7);
            LocalStorage.WriteObject("typed/point", point);
            Assert.Equal(point, LocalStorage.ReadObject<Point>("typed/point"));
            var dest = new Point(1, 1);
            LocalStorage.ReadObject("typed/point", ref dest);
            Assert.Equal(point, dest);
            var prop = new Point(0, 0);
            // Both lambdas capture the local prop, so the setter overwrites it.
            LocalStorage.ReadObjectProp("typed/point", () => prop, p => prop = p);
            Assert.Equal(point, prop);

            LocalStorage.Write("typed/text", "x");
            // Each typed read checks the header's type, so reading a value as another type fails
            // with StorageException, the same as reading a missing key.
            Assert.Throws<StorageException>(() => LocalStorage.ReadText("typed/bin"));
            Assert.Throws<StorageException>(() => LocalStorage.ReadBinary("typed/text"));
            Assert.Throws<StorageException>(() => LocalStorage.ReadObject<Point>("typed/text"));
            Assert.Throws<StorageException>(() => LocalStorage.ReadObject<Point>("typed/missing"));
        }

        [Fact]
        public void HeaderErrorsAreStorageExceptions()
        {
            // Raw values bypass the header: a Reserved type, an unknown type and an unknown encoding are refused.
            LocalStorage.WriteRaw("raw/reserved", "01abc");
            LocalStorage.WriteRaw("raw/unknown", "91abc");
            LocalStorage.WriteRaw("raw/encoding", "1Fabc");
            // "zz" is not hex at all, so even the type digit cannot be parsed.
            LocalStorage.WriteRaw("raw/nothex", "zz");
            foreach (var path in new[] { "raw/reserved", "raw/unknown", "raw/encoding", "raw/nothex" })
                Assert.Throws<StorageException>(() => LocalStorage.ReadText(path));
            // ReadRaw returns the stored string unchanged, header included, even when a typed read
            // refuses it.
            Assert.Equal("01abc", LocalStorage.ReadRaw("raw/reserved"));
            Assert.True(LocalStorage.RemoveRaw("raw/reserved"));
            Assert.False(LocalStorage.ContainsRaw("raw/reserved"));
            // Keys are compared exactly: case matters.
            LocalStorage.Write("raw/Case", "upper");
            LocalStorage.Write("raw/case", "lower");
            Assert.Equal("upper", LocalStorage.ReadText("raw/Case"));
            Assert.Equal("lower", LocalStorage.ReadText("raw/case"));
        }

        [Fact]
        public void ContainsRemovePathsClearAndInspect()
        {
            // Clearing first makes the counts below depend only on this test's entries.
            LocalStorage.Clear();
            LocalStorage.Write("inv/a", "alpha");
            LocalStorage.Write("inv/b", "beta", StorageEncoding.LZStringBase64Uri);
            LocalStorage.Write("inv/sub/bin", new BinaryData(new byte[] { 1, 2 }));
            LocalStorage.WriteObject("inv/pt", new Point(4, 5));
            // "inventory" starts with "inv" but not with "inv/", so GetPaths("inv/") and
            // Inspect("inv/") leave it out.
            LocalStorage.Write("inventory", "not under inv/");
            // "9?" has a header that cannot be parsed, but GetPaths still lists it.
            LocalStorage.WriteRaw("inv/bad", "9?");

            // "/inv//a" normalizes to "inv/a": the leading slash and the empty segment are
            // dropped.
            Assert.True(LocalStorage.Contains("/inv//a"));
            // The paths are sorted ordinally before the comparison, so the test does not depend on
            // the order GetPaths yields them.
            Assert.Equal(new[] { "inv/a", "inv/b", "inv/bad", "inv/pt", "inv/sub/bin" }, LocalStorage.GetPaths("inv/").OrderBy(p => p, StringComparer.Ordinal));
            // "inv/x/../sub/" resolves to "inv/sub/", so only the binary entry is listed.
            Assert.Equal(new[] { "inv/sub/bin" }, LocalStorage.GetPaths("inv/x/../sub/"));
            // Six paths: the five under "inv/" plus "inventory".
            Assert.Equal(6, LocalStorage.GetPaths("").Count());

            // The dump starts with a header naming the prefix, then one line per entry, indented
            // two spaces, as "path: value (Type/Encoding)". Text is quoted and binary data is
            // shown as a bracketed byte list.
            var text = LocalStorage.Inspect("inv/");
            var dump = text.Split(Environment.NewLine);
            Assert.Equal("LocalStorage contents: (inv/)", dump[0]);
            Assert.Contains("  inv/a: \"alpha\" (Text/None)", dump);
            Assert.Contains("  inv/b: \"beta\" (Text/LZStringBase64Uri)", dump);
            Assert.Contains("  inv/sub/bin: [1, 2] (Binary/None)", dump);
            // The object's JSON may span several lines, so it is matched against the whole text
            // with \s* instead of one split line.
            Assert.Matches(@"  inv/pt: \{\s*""x"": 4,\s*""y"": 5\s*\} \(Object/None\)", text);
            // A bad entry is listed raw with its exception instead of ending the dump.
            Assert.Contains("  inv/bad: 9? (raw, StorageException: Invalid value in storage, could not parse header type)", dump);
            Assert.DoesNotContain(dump, l => l.Contains("inventory"));

            // Remove returns true only when the key existed, so the second call returns false.
            Assert.True(LocalStorage.Remove("inv/a"));
            Assert.False(LocalStorage.Remove("inv/a"));
            Assert.False(LocalStorage.Contains("inv/a"));
            LocalStorage.Clear();
            Assert.Empty(LocalStorage.Paths);
        }

        [Fact]
        public void ScopedStorageStaysUnderItsRoot()
        {
            // "games/other" shares its first characters with "game/", so the scoped Clear calls
            // below must leave it alone.
            LocalStorage.Write("games/other", "outside");
            LocalStorage.Write("top", "outside");
            // The root "/game" normalizes to "game/", and the nested Storage joins its parent's
            // root with "save1" to give "game/save1/".
            var game = new Storage("/game");
            var save = new Storage(game, "save1");
            Assert.Equal("game/save1/", save.Root);

            // A leading slash stays under the scope's root, so "/name" is stored at "game/name".
            game.Write("/name", "hero");
            save.Write("level", "3", StorageEncoding.LZStringBase64);
            save.WriteObject("pos", new Point(2, 9));
            save.Write("blob", new BinaryData(new byte[] { 9 }));
            Assert.Equal("hero", LocalStorage.ReadText("game/name"));
            Assert.Equal("3", LocalStorage.ReadText("game/save1/level"));
            Assert.Equal(new Point(2, 9), save.ReadObject<Point>("pos"));
            Assert.Equal(new byte[] { 9 }, save.ReadBinary("blob").Data);
            Assert.True(game.Contains("save1/level"));

            Assert.Equal(new[] { "game/name", "game/save1/blob", "game/save1/level", "game/save1/pos" }, game.Paths.OrderBy(p => p, StringComparer.Ordinal));
            // Three paths: level, pos and blob. The parent's "game/name" is outside save's root.
            Assert.Equal(3, save.Paths.Count());
            // The scoped Inspect lists full paths, not paths relative to the root.
            Assert.Contains("game/save1/level: \"3\"", save.Inspect());

            // save.Clear removes only keys under "game/save1/", so "game/name" is left.
            save.Clear();
            Assert.Equal(new[] { "game/name" }, game.Paths);
            game.Clear();
            Assert.Empty(game.Paths);
            Assert.Equal("outside", LocalStorage.ReadText("games/other"));
            Assert.Equal("outside", LocalStorage.ReadText("top"));
            // An empty root is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new Storage(""));
        }

        [Fact]
        public void ValuesSurviveInAFreshStoreOnTheSameFile()
        {
            LocalStorage.Write("persist/first", "from the first store");
            // The first write creates LocalStorage.db in a folder named after the app, under the
            // fixture's data home.
            Assert.True(File.Exists(Path.Combine(folder.DataHome, AppName, "LocalStorage.db")));

            // A second copy of the library has its own statics, so it opens the database file anew.
            var context = new AssemblyLoadContext("second store", true);
            try
            {
                // Loading the same assembly file into the new context gives a separate
                // LocalStorage type, which the next line checks.
                var ls = context.LoadFromAssemblyPath(typeof(LocalStorage).Assembly.Location).GetType(typeof(LocalStorage).FullName);
                Assert.NotSame(typeof(LocalStorage), ls);
                // The methods are found and called through reflection, because the second copy's
                // types differ from the ones compiled into this test.
                var read = ls.GetMethod(nameof(LocalStorage.ReadText), new[] { typeof(string) });
                Assert.Equal("from the first store", read.Invoke(null, new object[] { "persist/first" }));
                ls.GetMethod(nameof(LocalStorage.Write), new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { "persist/second", "from the second store" });
            }
            finally
            {
                context.Unload();
            }
            // The first copy reads the value the second copy wrote, so that value went to the
            // shared file and not just to the second copy's memory.
            Assert.Equal("from the second store", LocalStorage.ReadText("persist/second"));
        }

        [Fact]
        public void MakeNonRelativePathRules()
        {
            // "." and empty segments are dropped, ".." removes the segment before it ("b"), and
            // the trailing separator is kept, giving "a/c/".
            Assert.Equal("a/c/", Platform.MakeNonRelativePath("", "/a/./b//../c/", "/"));
            // A ".." with nothing to remove is dropped, so "../../a/../b" becomes "b".
            Assert.Equal("b", Platform.MakeNonRelativePath("", "../../a/../b", "/"));
            Assert.Equal("", Platform.MakeNonRelativePath("", "/./", "/"));
            Assert.Equal("base/x/y", Platform.MakeNonRelativePath("/base/", "x//y", "/"));
            // With the base "base" and the path "/y", the result is "y", without the base.
            Assert.Equal("y", Platform.MakeNonRelativePath("base", "/y", "/"));
            // A backslash separator is handled the same way as a forward slash.
            Assert.Equal(@"a\b\", Platform.MakeNonRelativePath("", @"\a\\.\b\", @"\"));
            // Paths that are already normalized come back unchanged.
            foreach (var path in new[] { "a/c/", "b", "x/y" })
                Assert.Equal(path, Platform.MakeNonRelativePath("", path, "/"));
        }

        [Fact]
        public void PlatformProvider()
        {
            var provider = Platform.Provider;
            // Provider returns the same instance on each access.
            Assert.Same(provider, Platform.Provider);
            Assert.Equal("Linux", provider.GetOS());
            Assert.Equal(Path.Combine(folder.DataHome, "MyGame"), provider.GetStoragePath("MyGame"));
            Assert.Equal(Path.Combine(folder.DataHome, "MyGame", "save.dat"), provider.GetStoragePath("MyGame", "save.dat"));
            // A blank app name falls back to AppName.
            Assert.Equal(Path.Combine(folder.DataHome, AppName), provider.GetStoragePath("  "));
            Assert.Equal(AppContext.BaseDirectory, provider.GetAppContentPath());
            Assert.True(provider.IsPathRooted("/x"));
            Assert.False(provider.IsPathRooted("x/y"));
            // GetFullPath resolves relative paths against the current directory and removes ".."
            // segments.
            Assert.Equal(Path.Combine(Environment.CurrentDirectory, "b"), provider.GetFullPath("a/../b"));
            // NormalizePath turns each backslash into a forward slash.
            Assert.Equal("/a/b/", @"\a/b\".NormalizePath());

            // HOME and PATH are saved here, and the finally block restores them along with the
            // fixture's XDG_DATA_HOME, which the other storage tests depend on.
            var home = Environment.GetEnvironmentVariable("HOME");
            var path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                Environment.SetEnvironmentVariable("HOME", "/home/player");
                // With no XDG_DATA_HOME, the storage path falls back to HOME/.local/share/<app>.
                Assert.Equal("/home/player/.local/share/MyGame", provider.GetStoragePath("MyGame"));
                Environment.SetEnvironmentVariable("HOME", null);
                // With neither variable set, the storage path is the current directory ".".
                Assert.Equal(".", provider.GetStoragePath("MyGame"));

                // No browser opener on the PATH: false, or the start error with throwOnError.
                Environment.SetEnvironmentVariable("PATH", folder.DataHome);
                Assert.False(provider.OpenUrl("https://example.invalid/", false));
                Assert.Throws<Win32Exception>(() => provider.OpenUrl("https://example.invalid/", true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.DataHome);
                Environment.SetEnvironmentVariable("HOME", home);
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
