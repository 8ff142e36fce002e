/*
 * Forwards a set of System.Runtime.InteropServices.Marshal operations: delegate and
 * function-pointer conversion, allocating and freeing unmanaged memory, byte copies, struct sizes
 * and struct marshaling. Two operations are exposed as static readonly delegate fields bound once
 * to the framework methods, and the rest are inlined static methods. GetFunctionPointerForDelegate
 * adds a check that, when requested, accepts only delegates with no target instance.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Brivizo.SafeMarshal
{
    /// <summary>
    /// Thin wrapper around <see cref="System.Runtime.InteropServices.Marshal"/> class that also ensures that
    /// the methods can be called on consoles.
    /// In general, you should use the methods here instead of the Marshal class, even on non-console targets.
    /// </summary>
    public static class Marshal
    {
        /// <summary>
        /// Delegate types matching the framework method signatures, so the fields below can hold
        /// those methods.
        /// </summary>
        public static class Delegates {
            public delegate System.Delegate GetDelegateForFunctionPointer(nint ptr, System.Type t);
            public delegate void FreeHGlobal(nint hglobal);
        }

        /// <summary>
        /// Bound by method-group conversion when the class is initialized; callers invoke the field
        /// like a method.
        /// </summary>
        public static readonly Delegates.GetDelegateForFunctionPointer GetDelegateForFunctionPointer = System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer;
        public static readonly Delegates.FreeHGlobal FreeHGlobal = System.Runtime.InteropServices.Marshal.FreeHGlobal;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Obsolete("Potentially unsafe for consoles! Use GetFunctionPointerForDelegate(d, true).")]
        public static nint GetFunctionPointerForDelegate(System.Delegate d)
        {
            // Passes false, so any delegate is accepted, including one bound to an instance.
            return GetFunctionPointerForDelegate(d, false);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static nint GetFunctionPointerForDelegate(System.Delegate d, bool safeForConsole)
        {
            // A delegate to a static method has a null Target; with safeForConsole true, an
            // instance-method or capturing delegate throws ArgumentException before any pointer is
            // made.
            if (safeForConsole && d.Target != null)
                throw new System.ArgumentException($"Delegate passed to {nameof(Marshal)}.{nameof(GetFunctionPointerForDelegate)} must be a static function for console compatibility, or safeForConsole must be false.", nameof(d));
            return System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(d);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Copy(nint source, byte[] destination, int startIndex, int length) { System.Runtime.InteropServices.Marshal.Copy(source, destination, startIndex, length); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Copy(byte[] source, int startIndex, nint destination, int length) { System.Runtime.InteropServices.Marshal.Copy(source, startIndex, destination, length); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int SizeOf(object structure) { return System.Runtime.InteropServices.Marshal.SizeOf(structure); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int SizeOf(System.Type type) { return System.Runtime.InteropServices.Marshal.SizeOf(type); }
        /// <summary>
        /// fDeleteOld is passed unchanged to the framework call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void StructureToPtr<T>(T structure, nint ptr, bool fDeleteOld) { System.Runtime.InteropServices.Marshal.StructureToPtr(structure, ptr, fDeleteOld); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T PtrToStructure<T>(nint ptr) { return System.Runtime.InteropServices.Marshal.PtrToStructure<T>(ptr); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static nint AllocHGlobal(int cb) { return System.Runtime.InteropServices.Marshal.AllocHGlobal(cb); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static nint AllocHGlobal(nint cb) { return System.Runtime.InteropServices.Marshal.AllocHGlobal(cb); }
    }
}
