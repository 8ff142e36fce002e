/*
 * Turns one generic routing method into cached, strongly typed delegates, one for each type
 * argument a caller asks for. Every abstract class here has the same shape and differs only in
 * arity. A subclass supplies RoutingMethod, and the base constructor reads it once into
 * cachedRoutingMethod. GetDelegate<TStruct> then closes that method over TStruct, binds it to the
 * matching UnboxedInterfaceFunc or UnboxedInterfaceAction delegate type, and memoizes the result
 * in a per-instance dictionary. The InterfaceAction classes take two to fourteen extra type
 * parameters; the InterfaceFunc classes take zero to seven plus TResult.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

// make an interface
// make structs that implement that interface
// make an interface accessor class for that interface, which maps struct types to their implementions of the interface functions

namespace Brivizo.DotNet.UnboxedInterfaceCalls {
    #region InterfaceFunc
    /// <summary>
    /// Base for routers whose delegate type is UnboxedInterfaceFunc&lt;TStruct, TResult&gt;, with
    /// no type parameters besides the struct and the result. The subclass only names the generic
    /// routing method; all closing, binding and caching happen in this class.
    /// </summary>
    public abstract class InterfaceFunc<TResult> {
        public abstract Type InterfaceType { get; }
        /// <summary>
        /// Must return a generic method definition with exactly one type parameter, because
        /// GetDelegate closes it with the single argument TStruct. The closed method's signature
        /// must be compatible with the delegate type for this arity.
        /// </summary>
        public abstract MethodInfo RoutingMethod { get; }

        /// <summary>
        /// RoutingMethod is read from the base constructor, which runs before any derived
        /// constructor body. An override must therefore not depend on fields the derived
        /// constructor assigns. Whatever it returns at that moment, including null, is what every
        /// later GetDelegate call uses.
        /// </summary>
        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// The first call for a given TStruct builds and stores the delegate, and later calls
        /// return that same instance. For example, GetDelegate&lt;Foo&gt;() misses, closes
        /// RoutingMethod as RoutingMethod&lt;Foo&gt;, binds it and stores it under typeof(Foo). A
        /// second GetDelegate&lt;Foo&gt;() hits the map and returns the stored delegate with no
        /// reflection.
        /// </summary>
        public UnboxedInterfaceFunc<TStruct, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                // MakeGenericMethod throws InvalidOperationException if the cached method is not a
                // generic method definition. It throws ArgumentException if TStruct violates the
                // method's constraints or the type parameter count is not one. A null cached
                // method surfaces here as NullReferenceException.
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                // CreateDelegate with a MethodInfo and no target binds a static method, or an open
                // instance method whose first parameter receives the instance. A signature that
                // does not match the delegate type throws ArgumentException.
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, TResult>), structRoutingMethod);
                // Stored only after both reflection steps succeed, so a failed build leaves no
                // entry and the next call for that type tries again.
                delegateMap[typeof(TStruct)] = deg;
            }
            // The key is typeof(TStruct), and the value was created as exactly this delegate type,
            // so the cast holds for every entry this method stored.
            return (UnboxedInterfaceFunc<TStruct, TResult>)deg;
        }

        /// <summary>
        /// Cache keyed by the struct type argument. It belongs to the instance, so two instances of
        /// the same subclass each build their own delegates for the same TStruct.
        /// </summary>
        private Dictionary<Type, Delegate> delegateMap;
        /// <summary>
        /// Snapshot of RoutingMethod taken once in the constructor, so GetDelegate never calls the
        /// override again.
        /// </summary>
        private MethodInfo cachedRoutingMethod;
    }
    #endregion
    #region InterfaceAction
    /// <summary>
    /// Same caching scheme for UnboxedInterfaceAction delegates that take T1 and T2 after TStruct.
    /// RoutingMethod must close over TStruct into a method matching that shape.
    /// </summary>
    public abstract class InterfaceAction<T1, T2> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// TStruct is the only type chosen per call; T1 and T2 are fixed by the class. One instance
        /// therefore yields delegates that differ only in their struct type, one map entry each.
        /// </summary>
        public UnboxedInterfaceAction<TStruct, T1, T2> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                // The routing method receives only TStruct as a type argument here. Its remaining
                // parameter types must already line up with T1 and T2 in the delegate's order, or
                // the bind on the next line fails.
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2>), structRoutingMethod);
                // A type whose build threw never reaches this line, so the map holds only
                // delegates that bound successfully.
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Three-parameter variant; the only change is the delegate type
    /// UnboxedInterfaceAction&lt;TStruct, T1, T2, T3&gt; used for binding and for the cast.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// A hit returns the stored delegate without touching reflection; a miss pays for
        /// MakeGenericMethod and CreateDelegate once per TStruct for this instance.
        /// </summary>
        public UnboxedInterfaceAction<TStruct, T1, T2, T3> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Four-parameter variant of the same cache. The routing method must match a delegate taking T1
    /// through T4 after TStruct.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4>), structRoutingMethod);
                // Writing through the indexer after a miss adds exactly one entry per new struct
                // type.
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Five-parameter variant. Caching, constructor order and failure behaviour are as in the
    /// two-parameter class.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// As elsewhere, a mismatched routing signature throws from CreateDelegate on the first
        /// request for a type, not when the subclass is constructed.
        /// </summary>
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Six-parameter variant for UnboxedInterfaceAction&lt;TStruct, T1, …, T6&gt;.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        /// <summary>
        /// RoutingMethod is again captured before any derived constructor code runs.
        /// </summary>
        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Seven-parameter variant; the map and the snapshot of RoutingMethod are private to each
    /// instance.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Eight-parameter variant of the same lookup-or-build pattern.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// Same contract as the smaller arities: one closed method and one delegate per TStruct,
        /// reused on every later call.
        /// </summary>
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Nine-parameter variant.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8, T9> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Ten-parameter variant.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Eleven-parameter variant.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Twelve-parameter variant.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Thirteen-parameter variant.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    /// <summary>
    /// Fourteen-parameter variant, the largest action arity here. Its routing method must match a
    /// delegate with TStruct followed by T1 through T14.
    /// </summary>
    public abstract class InterfaceAction<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceAction() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// Identical flow to every other GetDelegate: look up typeof(TStruct), build and store on a
        /// miss, then cast back to the exact delegate type.
        /// </summary>
        public UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
    }
    #endregion

    #region InterfaceFunc
    /// <summary>
    /// Function variant with one extra parameter. The delegate type is
    /// UnboxedInterfaceFunc&lt;TStruct, T1, TResult&gt;, so the closed routing method must return a
    /// value compatible with TResult.
    /// </summary>
    public abstract class InterfaceFunc<T1, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// With T1 = int and TResult = float, GetDelegate&lt;Foo&gt;() binds
        /// RoutingMethod&lt;Foo&gt; to UnboxedInterfaceFunc&lt;Foo, int, float&gt; and caches it
        /// under typeof(Foo).
        /// </summary>
        public UnboxedInterfaceFunc<TStruct, T1, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, TResult>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        /// <summary>
        /// Static, so there is one value for each closed generic type, such as
        /// InterfaceFunc&lt;int, float&gt;, shared by all its instances. It is set once when that
        /// closed type is initialized.
        /// </summary>
        private static readonly Type resultType = typeof(TResult);
    }
    /// <summary>
    /// Two-parameter function variant. Its caching and binding match InterfaceFunc&lt;T1,
    /// TResult&gt;.
    /// </summary>
    public abstract class InterfaceFunc<T1, T2, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// The result type comes from the class, not the call, so every delegate from one instance
        /// returns the same TResult whatever TStruct is.
        /// </summary>
        public UnboxedInterfaceFunc<TStruct, T1, T2, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, T2, TResult>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        private static readonly Type resultType = typeof(TResult);
    }
    /// <summary>
    /// Three-parameter function variant.
    /// </summary>
    public abstract class InterfaceFunc<T1, T2, T3, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceFunc<TStruct, T1, T2, T3, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, TResult>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        private static readonly Type resultType = typeof(TResult);
    }
    /// <summary>
    /// Four-parameter function variant.
    /// </summary>
    public abstract class InterfaceFunc<T1, T2, T3, T4, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, TResult>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        private static readonly Type resultType = typeof(TResult);
    }
    /// <summary>
    /// Five-parameter function variant.
    /// </summary>
    public abstract class InterfaceFunc<T1, T2, T3, T4, T5, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, TResult>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        private static readonly Type resultType = typeof(TResult);
    }
    /// <summary>
    /// Six-parameter function variant.
    /// </summary>
    public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, TResult>)deg;
        }

        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        private static readonly Type resultType = typeof(TResult);
    }
    /// <summary>
    /// Seven-parameter function variant, the largest function arity here. Its routing method must
    /// match TStruct followed by T1 through T7 and return TResult.
    /// </summary>
    public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, TResult> {
        public abstract Type InterfaceType { get; }
        public abstract MethodInfo RoutingMethod { get; }

        public InterfaceFunc() {
            delegateMap = new Dictionary<Type, Delegate>();
            cachedRoutingMethod = RoutingMethod;
        }
        /// <summary>
        /// The first request per TStruct does the reflection work and later requests reuse the
        /// stored delegate. A failure in either reflection step propagates to the caller and leaves
        /// the map unchanged.
        /// </summary>
        public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, TResult> GetDelegate<TStruct>() {
            if (!delegateMap.TryGetValue(typeof(TStruct), out var deg)) {
                var structRoutingMethod = cachedRoutingMethod.MakeGenericMethod(typeof(TStruct));
                deg = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, TResult>), structRoutingMethod);
                delegateMap[typeof(TStruct)] = deg;
            }
            return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, TResult>)deg;
        }

        /// <summary>
        /// Per-instance cache keyed by struct type, as in every class above.
        /// </summary>
        private Dictionary<Type, Delegate> delegateMap;
        private MethodInfo cachedRoutingMethod;
        /// <summary>
        /// Holds typeof(TResult) once for each closed generic type, shared across instances.
        /// </summary>
        private static readonly Type resultType = typeof(TResult);
    }
    #endregion
}
