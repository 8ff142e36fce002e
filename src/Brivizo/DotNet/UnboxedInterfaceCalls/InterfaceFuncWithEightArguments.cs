/*
 * Abstract bases, one for each arity from eight to thirteen arguments, turn a generic routing
 * method into typed UnboxedInterfaceFunc delegates, one for each struct type. Each instance reads
 * its subclass's RoutingMethod once, when it is constructed, and keeps it. GetDelegate then closes
 * that method over the requested struct type, binds it as a delegate and caches it in a dictionary
 * keyed by that type. Later calls for the same type on the same instance reuse the stored
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Brivizo.DotNet.UnboxedInterfaceCalls
{
	public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, T8, TResult>
	{
		static Type resultType = typeof(TResult);

		/// <summary>
		/// Cache from struct type to its bound delegate, held per instance; two instances of the
		/// same subclass each build their own entries.
		/// </summary>
		Dictionary<Type, Delegate> delegateMap = new Dictionary<Type, Delegate>();
		/// <summary>
		/// Holds the RoutingMethod value captured at construction; GetDelegate never sees later
		/// changes to what the property returns.
		/// </summary>
		MethodInfo cachedRoutingMethod;

		public abstract Type InterfaceType { get; }
		public abstract MethodInfo RoutingMethod { get; }

		public InterfaceFunc()
		{
			// The abstract property is read from the base constructor, which runs before the
			// subclass constructor body, so an override must return its method without relying on
			// fields that the subclass constructor sets.
			cachedRoutingMethod = this.RoutingMethod;
		}

		/// <summary>
		/// For a struct S, the first call builds and stores the delegate, and each later call with
		/// S returns that same delegate instance.
		/// </summary>
		public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, TResult> GetDelegate<TStruct>()
		{
			Type structType = typeof(TStruct);
			Delegate result;
			if(!delegateMap.TryGetValue(structType, out result))
			{
				// MakeGenericMethod needs a generic method definition with exactly one type
				// parameter whose constraints S satisfies; otherwise it throws and nothing is
				// cached.
				var genericMethod = cachedRoutingMethod.MakeGenericMethod(structType);
				// No target object is passed, so the closed method must be static and its
				// signature must match the delegate type, or CreateDelegate throws.
				result = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, TResult>), genericMethod);
				delegateMap[structType] = result;
			}
			// The cast cannot fail for entries made here, since each key maps only to a delegate
			// of the type built for that same key.
			return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, TResult>)result;
		}
	}
	public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>
	{
		static Type resultType = typeof(TResult);

		Dictionary<Type, Delegate> delegateMap = new Dictionary<Type, Delegate>();
		MethodInfo cachedRoutingMethod;

		public abstract Type InterfaceType { get; }
		public abstract MethodInfo RoutingMethod { get; }

		public InterfaceFunc()
		{
			// RoutingMethod is read once here, as in the eight-argument form, and overrides follow
			// the same rule.
			cachedRoutingMethod = this.RoutingMethod;
		}

		public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult> GetDelegate<TStruct>()
		{
			Type structType = typeof(TStruct);
			Delegate result;
			if(!delegateMap.TryGetValue(structType, out result))
			{
				var genericMethod = cachedRoutingMethod.MakeGenericMethod(structType);
				result = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>), genericMethod);
				delegateMap[structType] = result;
			}
			return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>)result;
		}
	}
	public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>
	{
		static Type resultType = typeof(TResult);

		Dictionary<Type, Delegate> delegateMap = new Dictionary<Type, Delegate>();
		MethodInfo cachedRoutingMethod;

		public abstract Type InterfaceType { get; }
		public abstract MethodInfo RoutingMethod { get; }

		public InterfaceFunc()
		{
			cachedRoutingMethod = this.RoutingMethod;
		}

		public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult> GetDelegate<TStruct>()
		{
			Type structType = typeof(TStruct);
			Delegate result;
			if(!delegateMap.TryGetValue(structType, out result))
			{
				// As above, closing over the struct type and binding happen only on a cache miss.
				var genericMethod = cachedRoutingMethod.MakeGenericMethod(structType);
				result = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>), genericMethod);
				delegateMap[structType] = result;
			}
			return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>)result;
		}
	}
	public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>
	{
		static Type resultType = typeof(TResult);

		Dictionary<Type, Delegate> delegateMap = new Dictionary<Type, Delegate>();
		MethodInfo cachedRoutingMethod;

		public abstract Type InterfaceType { get; }
		public abstract MethodInfo RoutingMethod { get; }

		public InterfaceFunc()
		{
			cachedRoutingMethod = this.RoutingMethod;
		}

		public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult> GetDelegate<TStruct>()
		{
			Type structType = typeof(TStruct);
			Delegate result;
			if(!delegateMap.TryGetValue(structType, out result))
			{
				var genericMethod = cachedRoutingMethod.MakeGenericMethod(structType);
				result = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>), genericMethod);
				delegateMap[structType] = result;
			}
			return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>)result;
		}
	}
	public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResult>
	{
		static Type resultType = typeof(TResult);

		Dictionary<Type, Delegate> delegateMap = new Dictionary<Type, Delegate>();
		MethodInfo cachedRoutingMethod;

		public abstract Type InterfaceType { get; }
		public abstract MethodInfo RoutingMethod { get; }

		public InterfaceFunc()
		{
			cachedRoutingMethod = this.RoutingMethod;
		}

		public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResult> GetDelegate<TStruct>()
		{
			Type structType = typeof(TStruct);
			Delegate result;
			if(!delegateMap.TryGetValue(structType, out result))
			{
				var genericMethod = cachedRoutingMethod.MakeGenericMethod(structType);
				result = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResult>), genericMethod);
				delegateMap[structType] = result;
			}
			return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResult>)result;
		}
	}
	public abstract class InterfaceFunc<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResult>
	{
		static Type resultType = typeof(TResult);

		Dictionary<Type, Delegate> delegateMap = new Dictionary<Type, Delegate>();
		MethodInfo cachedRoutingMethod;

		public abstract Type InterfaceType { get; }
		public abstract MethodInfo RoutingMethod { get; }

		public InterfaceFunc()
		{
			cachedRoutingMethod = this.RoutingMethod;
		}

		public UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResult> GetDelegate<TStruct>()
		{
			Type structType = typeof(TStruct);
			Delegate result;
			if(!delegateMap.TryGetValue(structType, out result))
			{
				// A failure here or in the next line leaves the map unchanged, so a later call for
				// the same type tries again.
				var genericMethod = cachedRoutingMethod.MakeGenericMethod(structType);
				result = Delegate.CreateDelegate(typeof(UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResult>), genericMethod);
				delegateMap[structType] = result;
			}
			return (UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResult>)result;
		}
	}
}
