/*
 * Tests general helpers from the library: string escaping and hashing, invariant-culture ToString,
 * enum, list and TimeSpan extensions, reflection lookups, CoResult from the coroutine library,
 * DelegateWrapper equality, unboxed interface calls on structs, and SafeMarshal memory copies and
 * function pointers. The small nested types here serve as fixtures: enums with chosen values,
 * attributed classes, a struct that implements an interface, and routing classes for the interface
 * calls. Two tests change process state for a while: one switches the current culture to de-DE and
 * restores it in finally, and one measures allocations on the current thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Brivizo.DotNet.UnboxedInterfaceCalls;
using Coroutines;
using Xunit;
using SM = Brivizo.SafeMarshal.Marshal;

namespace Brivizo.Tests
{
    public class SystemTests
    {
        /// <summary>
        /// An IFormattable struct that ignores the format string and uses only the provider, so
        /// ToStringInvariant shows whether the invariant culture is passed in.
        /// </summary>
        struct Money : IFormattable
        {
            public int Cents;
            /// <summary>
            /// Dividing by 100m keeps cents exact: 150 cents becomes 1.5, formatted as "1.50".
            /// </summary>
            public string ToString(string format, IFormatProvider provider) => (Cents / 100m).ToString("0.00", provider);
        }

        enum Fruit { Apple = 1, Pear = 2 }
        [Flags] enum Opt { A = 1, B = 2 }
        /// <summary>
        /// uint.MaxValue is larger than int.MaxValue, so ToInt32 on it throws OverflowException.
        /// </summary>
        enum Big : uint { Max = uint.MaxValue }

        [Fact]
        public void StringHelpers()
        {
            // Default table: only control characters, backslash and double quote.
            Assert.Equal(@"a\""b\\c\n\t\b\f\r\v\x00'?/", "a\"b\\c\n\t\b\f\r\v\0'?/".Escape(StringEscapeStyle.Javascript));
            var flags = StringEscapeStyle.EscapeSingleQuote | StringEscapeStyle.EscapeQuestionMark | StringEscapeStyle.EscapeForwardSlash;
            // With the flags set, ', ? and / each get a backslash, and BEL, which has no short
            // form in this table, becomes \x07.
            Assert.Equal(@"\'\?\/\x07", "'?/\a".Escape(StringEscapeStyle.Javascript | flags));
            Assert.Equal(@"\u0001\""/\u007F\u0080", "\u0001\"/\u007f\u0080".Escape(StringEscapeStyle.Json));
            Assert.Equal(@"\u0027?\/", "'?/".Escape(StringEscapeStyle.Json | StringEscapeStyle.EscapeSingleQuote | StringEscapeStyle.EscapeForwardSlash));
            // Any other style (here both tables combined) selects the C-style table; a flagged slash takes \x.
            Assert.Equal(@"\a\v\'\?\x2F\x1B", "\a\v'?/\x1b".Escape(StringEscapeStyle.Javascript | StringEscapeStyle.Json | flags));
            // A range escapes only inside it; text without escapes comes back as the same instance.
            Assert.Equal(@"x\ny", "xx\nyy".Escape(1, 3, StringEscapeStyle.Json));
            var plain = "plain text";
            Assert.Same(plain, plain.Escape(StringEscapeStyle.Json));

            Assert.True(((string)null).IsNullOrEmpty());
            Assert.True("".IsNullOrEmpty());
            Assert.False(" \t".IsNullOrEmpty());
            // With trimWhiteSpace, a whitespace-only string counts as empty, but " a " does not.
            Assert.True(" \t".IsNullOrEmpty(trimWhiteSpace: true));
            Assert.False(" a ".IsNullOrEmpty(true));

            // Values from the doc comments, a fifth character rotating back to 0 bits, and negatives.
            Assert.Equal(0x6261, "ab".GetUniqueHash(UniqueStringHash.V0));
            // 0x1234 rotated left by 24 bits in 32 bits becomes 0x34000012.
            Assert.Equal(0x34000012, "\0\0\0\u1234".GetUniqueHash(UniqueStringHash.V0));
            // The fifth character 'e' (0x65) rotates by 32 bits, which is back to 0, and 0x61 XOR
            // 0x65 is 0x04, giving 0x64636204.
            Assert.Equal(0x64636204, "abcde".GetUniqueHash(UniqueStringHash.V0));
            // 0xFF in the top byte sets the sign bit, so the hash is negative.
            Assert.Equal(unchecked((int)0xFF000000), "\0\0\0\u00FF".GetUniqueHash(UniqueStringHash.V0));
            // The undefined value (UniqueStringHash)7 gives the same hash as V0.
            Assert.Equal("ab".GetUniqueHash(UniqueStringHash.V0), "ab".GetUniqueHash((UniqueStringHash)7));

            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // de-DE uses a decimal comma, so the plain ToString gives "1,5", while
                // ToStringInvariant gives "1.5".
                Assert.Equal("1,5", 1.5.ToString());
                Assert.Equal("1.5", 1.5.ToStringInvariant());
                // decimal and structs have no overload of their own: they go through InterfaceFunc.
                Assert.Equal("2.75", 2.75m.ToStringInvariant());
                Assert.Equal("1.50", new Money { Cents = 150 }.ToStringInvariant());
                Assert.Equal("Pear", Fruit.Pear.ToStringInvariant());
                // A boxed double is still formatted with the invariant culture.
                Assert.Equal("3.5", ((object)3.5).ToStringInvariant());
                // A null value gives an empty string, not an exception.
                Assert.Equal("", ((Version)null).ToStringInvariant());
                Assert.Equal("1.2", new Version(1, 2).ToStringInvariant());
            }
            finally
            {
                // The culture is restored so later tests on this thread see the original one.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EnumLinqListAndTimeSpanExtensions()
        {
            Assert.Equal(new[] { "Apple", "Pear" }, typeof(Fruit).GetNames());
            Assert.Equal("Pear", Fruit.Pear.GetName<Fruit>());
            // An undefined value gives its number, and combined flags give their names joined by
            // ", ".
            Assert.Equal("5", ((Fruit)5).GetName<Fruit>());
            Assert.Equal("A, B", (Opt.A | Opt.B).GetName<Opt>());
            Assert.Equal(2, Fruit.Pear.ToInt32());
            Assert.Throws<OverflowException>(() => Big.Max.ToInt32());
            Assert.Equal(new[] { Fruit.Apple, Fruit.Pear }, EnumHelper.GetValues<Fruit>());
            // TryCast succeeds only for defined values: 3 is not a Fruit member, so it returns
            // false and leaves the default.
            Assert.True(EnumHelper.TryCast(2, out Fruit pear));
            Assert.Equal(Fruit.Pear, pear);
            Assert.False(EnumHelper.TryCast(3, out Fruit none));
            Assert.Equal(default, none);

            var list = new List<int> { 1, 2, 3 };
            Assert.Equal(new[] { 3, 2, 1 }, list.Reversed());
            // The snapshot lets the source change while it is read; a nested walk of the same type
            // gets its own array.
            var seen = new List<string>();
            foreach (var a in list.SafeEnumerate())
            {
                list.Add(a * 10);
                foreach (var b in new[] { 7, 8 }.SafeEnumerate())
                    seen.Add(a + ":" + b);
            }
            // The loop saw only 1, 2 and 3 because the snapshot was taken before the adds, yet the
            // list did grow.
            Assert.Equal(new[] { 1, 2, 3, 10, 20, 30 }, list);
            Assert.Equal(new[] { "1:7", "1:8", "2:7", "2:8", "3:7", "3:8" }, seen);
            Assert.Empty(new int[0].SafeEnumerate());

            Assert.Equal(1, list.FindIndex(x => x > 1));
            Assert.Equal(-1, list.FindIndex(x => x > 99));
            // IndexOf matches null too, here at index 2.
            Assert.Equal(2, new[] { "a", "b", null }.AsEnumerable().IndexOf(null));

            var dest = new List<int> { 0 };
            // AddTo appends from arrays, lists, sets and dictionary key and value collections,
            // each in its own order.
            new[] { 1 }.AddTo(dest);
            new List<int> { 2 }.AddTo(dest);
            new HashSet<int> { 3 }.AddTo(dest);
            var dict = new Dictionary<int, int> { [4] = 5 };
            dict.Keys.AddTo(dest);
            dict.Values.AddTo(dest);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, dest);

            // TimeSpan's own Multiply and Divide hide these in method syntax, so they are called by name.
            Assert.Equal(TimeSpan.FromTicks(2), TimeSpanExtensions.Multiply(TimeSpan.FromTicks(10), 0.25));
            Assert.Equal(2.5, TimeSpanExtensions.Divide(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(2)));
            Assert.Equal(TimeSpan.FromSeconds(2.5), TimeSpanExtensions.Divide(TimeSpan.FromSeconds(10), 4d));
            // Mod keeps the sign of the left side: 7 mod 3 is 1 and -7 mod 3 is -1.
            Assert.Equal(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(7).Mod(TimeSpan.FromSeconds(3)));
            Assert.Equal(TimeSpan.FromSeconds(-1), TimeSpan.FromSeconds(-7).Mod(TimeSpan.FromSeconds(3)));
            // Division and Mod by zero throw DivideByZeroException instead of returning infinity
            // or NaN.
            Assert.Throws<DivideByZeroException>(() => TimeSpanExtensions.Divide(TimeSpan.FromSeconds(1), TimeSpan.Zero));
            Assert.Throws<DivideByZeroException>(() => TimeSpanExtensions.Divide(TimeSpan.FromSeconds(1), 0d));
            Assert.Throws<DivideByZeroException>(() => TimeSpan.FromSeconds(1).Mod(TimeSpan.Zero));
        }

        /// <summary>
        /// AllowMultiple lets TwoTags carry two tags, and Inherited lets Derived pick up its base's
        /// tag when lookups ask for inheritance.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
        class TagAttribute : Attribute
        {
            public readonly string Name;
            public TagAttribute(string name) { Name = name; }
        }

        [Tag("a")]
        class Indexed
        {
            public int this[string key] => key.Length;
            public int this[int i] => i;
            public int Value { get; set; }
            public void Add(int x) { Value += x; }
        }

        class Derived : Indexed { }

        [Tag("a"), Tag("b")]
        class TwoTags { public TwoTags(int x) { } }

        [Fact]
        public void TypeAndReflectionExtensions()
        {
            Assert.Equal("a", new Indexed().GetAttribute<TagAttribute>().Name);
            // Without inherit, Derived does not see the tag on its base class.
            Assert.Null(typeof(Derived).GetAttribute<TagAttribute>());
            Assert.Equal("a", typeof(Derived).GetAttribute<TagAttribute>(inherit: true).Name);
            Assert.True(typeof(int)._IsValueType());
            // Strings, arrays and interfaces are all reported as not value types.
            Assert.False(typeof(string)._IsValueType() || typeof(int[])._IsValueType() || typeof(IDisposable)._IsValueType());
            // Generic arguments are written in C#-like angle brackets with short names. With true,
            // only the outer type gets its namespace.
            Assert.Equal("Dictionary<String, List<Int32>>", typeof(Dictionary<string, List<int>>).GetFriendlyName());
            Assert.Equal("System.Collections.Generic.Dictionary<String, Int32>", typeof(Dictionary<string, int>).GetFriendlyName(true));

            Assert.Equal("a", typeof(Indexed).GetCustomAttribute<TagAttribute>().Name);
            // GetCustomAttribute throws TypeReflectionException when more than one attribute
            // matches.
            Assert.Throws<TypeReflectionException>(() => typeof(TwoTags).GetCustomAttribute<TagAttribute>());
            Assert.Equal(new[] { "a", "b" }, typeof(TwoTags).GetCustomAttributes<TagAttribute>(false).Select(t => t.Name).OrderBy(n => n));

            // GetIndexer picks the indexer by its parameter type, returns null when none matches
            // (long), and with no argument returns an indexer.
            var indexer = typeof(Indexed).GetIndexer(typeof(int));
            Assert.Equal(new[] { typeof(int) }, indexer.GetIndexParameterTypes());
            Assert.True(indexer.IsIndexer());
            Assert.Null(typeof(Indexed).GetIndexer(typeof(long)));
            Assert.NotNull(typeof(Indexed).GetIndexer());

            Assert.True(typeof(Indexed).HasDefaultConstructor());
            // TwoTags has only a constructor with an int parameter, so it has no default
            // constructor.
            Assert.False(typeof(TwoTags).HasDefaultConstructor());
            // Property lookup is case-sensitive by default, so "value" misses "Value" unless
            // ignoreCase is true.
            Assert.Null(typeof(Indexed).GetInstanceProperty("value"));
            Assert.Equal("Value", typeof(Indexed).GetInstanceProperty("value", true).Name);
            // Case-sensitive lookups need the member declared on the type itself.
            Assert.Null(typeof(Derived).GetInstanceProperty("Value"));
            // A case-insensitive lookup does find the property that Derived inherits.
            Assert.NotNull(typeof(Derived).GetInstanceProperty("VALUE", true));
            var add = typeof(Indexed).GetInstanceMethod("Add");
            Assert.Equal(new[] { typeof(int) }, add.GetParameterTypes());
            // GetMethod with ignoreCase false returns the same MethodInfo object as
            // GetInstanceMethod.
            Assert.Same(add, typeof(Indexed).GetMethod("Add", false));
            Assert.Equal(typeof(Indexed), typeof(Derived).GetMethod("ADD", true).DeclaringType);
            // A case-insensitive lookup also finds static methods, such as string.IsNullOrEmpty.
            Assert.Equal("IsNullOrEmpty", typeof(string).GetMethod("isnullorempty", true).Name);
            Assert.Null(typeof(Indexed).GetMethod("Missing", true));

            Assert.True(typeof(Dictionary<string, int>).IsGenericDictionary());
            Assert.False(typeof(List<int>).IsGenericDictionary());
            Assert.True(typeof(List<int>).IsGenericList());
        }

        [Fact]
        public void CoResultRunningDeadAndEquality()
        {
            // A CoResult made from just a value is Running with no exception, so it converts to
            // true and counts as Succeeded.
            var running = new CoResult<int>(5);
            Assert.Equal(CoStatus.Running, running.Status);
            Assert.True(running);
            Assert.True(running.Succeeded);
            Assert.Equal("5", running.ToString());

            var dead = new CoResult<int>(5, null, CoStatus.Dead);
            // The Dead status converts to false, but Succeeded stays true because there is no
            // exception.
            Assert.False(dead);
            Assert.True(dead.Succeeded);
            Assert.NotEqual(running, dead);

            // An exception with no status given still leaves the result Running (true), but
            // Succeeded is false, and ToString includes the exception's type and message.
            var failed = new CoResult<int>(0, new InvalidOperationException("x"));
            Assert.True(failed);
            Assert.False(failed.Succeeded);
            Assert.Contains("InvalidOperationException: x", failed.ToString());

            // Exceptions compare by type, so equal results also hash alike.
            var same = new CoResult<int>(0, new InvalidOperationException("y"));
            Assert.True(failed.Equals(same));
            Assert.True(failed.Equals((object)same));
            Assert.Equal(failed.GetHashCode(), same.GetHashCode());
            // A different exception type, no exception at all, or a different value makes results
            // unequal.
            Assert.False(failed.Equals(new CoResult<int>(0, new ArgumentException())));
            Assert.False(failed.Equals(new CoResult<int>(0)));
            Assert.False(running.Equals(new CoResult<int>(6)));
            Assert.Equal(new CoResult<int>(5), running);
        }

        interface ICounter
        {
            int Add(int a, int b);
            void Set(int a, int b);
        }

        /// <summary>
        /// A struct that implements the interface, used to show interface calls made on the value
        /// itself without boxing.
        /// </summary>
        struct Counter : ICounter
        {
            public int Total;
            public int Add(int a, int b) => Total += a + b;
            public void Set(int a, int b) => Total = a * b;
        }

        /// <summary>
        /// Supplies the interface and a generic Route method that takes the struct by ref. Because
        /// T is constrained to ICounter, the call goes to the struct itself without boxing.
        /// </summary>
        class CounterAdd : InterfaceFunc<int, int, int>
        {
            public static int Route<T>(ref T obj, int a, int b) where T : ICounter => obj.Add(a, b);
            public override Type InterfaceType => typeof(ICounter);
            public override MethodInfo RoutingMethod => typeof(CounterAdd).GetMethod(nameof(Route));
        }

        class CounterSet : InterfaceAction<int, int>
        {
            public static void Route<T>(ref T obj, int a, int b) where T : ICounter => obj.Set(a, b);
            public override Type InterfaceType => typeof(ICounter);
            public override MethodInfo RoutingMethod => typeof(CounterSet).GetMethod(nameof(Route));
        }

        [Fact]
        public void DelegateWrapperAndInterfaceCalls()
        {
            var owner = new List<int>();
            Action<int> add = owner.Add;
            // Two wrappers are equal, and hash alike, when they hold the same delegate instance
            // and the same owner.
            var w = new DelegateWrapper<Action<int>>(add, owner);
            var same = new DelegateWrapper<Action<int>>(add, owner);
            Assert.True(w == same);
            Assert.True(w.Equals((object)same));
            Assert.Equal(w.GetHashCode(), same.GetHashCode());
            // A second delegate for the same method is another reference, so not equal.
            Action<int> add2 = owner.Add;
            Assert.True(w != new DelegateWrapper<Action<int>>(add2, owner));
            // A wrapper never equals the bare delegate it holds.
            Assert.False(w.Equals((object)add));
            Action<int> noTarget = Console.WriteLine;
            // A static method delegate with a null owner also gives equal wrappers.
            Assert.Equal(new DelegateWrapper<Action<int>>(noTarget, null), new DelegateWrapper<Action<int>>(noTarget, null));
            // An owner that is not the delegate's target is refused with ArgumentException, and so
            // is a type argument that is not a delegate type.
            Assert.Throws<ArgumentException>(() => new DelegateWrapper<Action<int>>(add, new List<int>()));
            Assert.Throws<ArgumentException>(() => new DelegateWrapper<string>("not a delegate", null));

            // The struct is passed by reference: the calls change the caller's own copy, and
            // once the delegates are cached a call allocates nothing (no boxing).
            var addCall = new CounterAdd();
            var setCall = new CounterSet();
            var counter = new Counter();
            var addDel = addCall.GetDelegate<Counter>();
            var setDel = setCall.GetDelegate<Counter>();
            // GetDelegate caches per type argument, so the second call returns the same instance.
            Assert.Same(addDel, addCall.GetDelegate<Counter>());
            // Total goes 0 + 1 + 2 = 3, and Set then overwrites it with 1 × 3 = 3.
            Assert.Equal(3, addDel(ref counter, 1, 2));
            setDel(ref counter, 1, 3);
            Assert.Equal(3, counter.Total);
            // The measurement starts only after the first calls, so building and caching the
            // delegates is not counted. Add gives 3 + 10 + 20 = 33, and Set gives 33 × 2 = 66.
            long before = GC.GetAllocatedBytesForCurrentThread();
            int result = addDel(ref counter, 10, 20);
            setDel(ref counter, result, 2);
            long allocated = GC.GetAllocatedBytesForCurrentThread() - before;
            Assert.Equal(33, result);
            Assert.Equal(66, counter.Total);
            Assert.Equal(0, allocated);
        }

        /// <summary>
        /// With sequential layout, the int sits at offset 0, four padding bytes follow, and the
        /// double sits at offset 8, for 16 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct Pair
        {
            public int A;
            public double B;
        }

        delegate int IntFn(int x);

        static int Twice(int x) => x * 2;

        [Fact]
        public void SafeMarshalCopiesAndStructures()
        {
            var ptr = SM.AllocHGlobal(32);
            try
            {
                // Copies the four bytes 1, 2, 3, 4 from source index 1 to ptr, then reads them
                // back into back starting at index 2, so the first two stay 0.
                SM.Copy(new byte[] { 9, 1, 2, 3, 4, 9 }, 1, ptr, 4);
                var back = new byte[6];
                SM.Copy(ptr, back, 2, 4);
                Assert.Equal(new byte[] { 0, 0, 1, 2, 3, 4 }, back);

                Assert.Equal(16, SM.SizeOf(typeof(Pair)));
                SM.StructureToPtr(new Pair { A = -7, B = 2.5 }, ptr, false);
                var pair = SM.PtrToStructure<Pair>(ptr);
                Assert.Equal(-7, pair.A);
                Assert.Equal(2.5, pair.B);
            }
            finally
            {
                // The memory is freed in finally, so it is released even if an assertion fails.
                SM.FreeHGlobal(ptr);
            }

            // A static function passes the console rule and calls back through its pointer.
            IntFn fn = Twice;
            // The delegate for a static method gets a pointer, and calling back through it turns
            // 21 into 42.
            var fp = SM.GetFunctionPointerForDelegate(fn, true);
            Assert.Equal(42, ((IntFn)SM.GetDelegateForFunctionPointer(fp, typeof(IntFn)))(21));
            var holder = new Counter { Total = 1 };
            // The lambda captures holder, so it is an instance closure, which the true mode
            // refuses with ArgumentException naming the parameter "d".
            IntFn instance = x => x + holder.Total;
            var ex = Assert.Throws<ArgumentException>(() => SM.GetFunctionPointerForDelegate(instance, true));
            Assert.Equal("d", ex.ParamName);
#pragma warning disable CS0618
            // The obsolete one-argument overload, with its warning suppressed, gives a nonzero
            // pointer for the same closure.
            Assert.NotEqual(0, (long)SM.GetFunctionPointerForDelegate(instance));
#pragma warning restore CS0618
            // Keeping both delegates reachable until here stops them from being collected while
            // their function pointers are still in use.
            GC.KeepAlive(fn);
            GC.KeepAlive(instance);
        }
    }
}
