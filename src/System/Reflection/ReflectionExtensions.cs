/*
 * Adds reflection helpers for reading custom attributes, indexers, parameter types and members
 * found by name. The GetCustomAttributes overloads all filter the raw attribute arrays down to T
 * and yield them lazily. The name lookups build binding flags and then search the candidates
 * themselves. With ignoreCase set they compare lowercased names, and without it they also require
 * the member to be declared on the searched type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Reflection {
    public static class ReflectionExtensions {
        public static IEnumerable<Type> DefinedTypes (this Assembly a) {
            // Written without parentheses, this reads the Assembly.DefinedTypes property rather
            // than calling this extension again, because instance members win over extension
            // methods.
            return a.DefinedTypes;
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this MethodBase m) where T: Attribute {
            // Attribute.GetCustomAttributes without an inherit argument searches ancestors by
            // default, unlike the overloads below that take an explicit inherit flag.
            var attrs = Attribute.GetCustomAttributes(m, typeof(T));
            foreach (var attr in attrs) {
                // The type test yields typed values and skips any element that is not a T.
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this MethodBase m, bool inherit) where T : Attribute {
            // Passes the caller's inherit flag straight to the member's own GetCustomAttributes.
            var attrs = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this EventInfo m) where T : Attribute {
            var attrs = Attribute.GetCustomAttributes(m, typeof(T));
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this EventInfo m, bool inherit) where T : Attribute {
            var attrs = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this FieldInfo m) where T : Attribute {
            var attrs = Attribute.GetCustomAttributes(m, typeof(T));
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this FieldInfo m, bool inherit) where T : Attribute {
            var attrs = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this PropertyInfo m) where T : Attribute {
            var attrs = Attribute.GetCustomAttributes(m, typeof(T));
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this PropertyInfo m, bool inherit) where T : Attribute {
            var attrs = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static IEnumerable<T> GetCustomAttributes<T> (this Type m, bool inherit) where T : Attribute {
            var attrs = m.GetCustomAttributes(typeof(T), inherit);
            foreach (var attr in attrs) {
                if (attr is T t)
                    yield return t;
            }
        }

        public static T GetCustomAttribute<T> (this Type m, bool inherit = false) where T : Attribute {
            // Where is deferred, so the attributes are filtered once for Count and again in the
            // loop below.
            var matches = m.GetCustomAttributes(typeof(T), inherit).Where(a => a is T);

            // More than one matching attribute throws TypeReflectionException rather than picking
            // one; none at all returns null below.
            if (matches.Count() > 1)
                throw new Brivizo.TypeReflectionException("Ambiguous attribute of type " + typeof(T).Name);

            foreach (var attrObj in matches) {
                if (attrObj is T attr)
                    return attr;
            }

            return null;
        }

        public static ConstructorInfo[] GetConstructors (this Type t, BindingFlags binding) {
            return t.GetConstructors();
        }

        public static object Invoke (this MethodBase m, object target, object[] arguments) {
            // Only MethodInfo can be invoked here; a ConstructorInfo or any other MethodBase
            // reaches the throw.
            var mi = m as MethodInfo;
            if (mi != null)
                return mi.Invoke(target, arguments);
            throw new NotImplementedException("Cannot call Invoke on non-MethodInfo type MethodBase");
        }

        /// <summary>
        /// Returns an empty array for an ordinary property, which is the test IsIndexer and
        /// GetIndexer rely on.
        /// </summary>
        public static Type[] GetIndexParameterTypes (this PropertyInfo p) {
            var ips = p.GetIndexParameters();
            var result = new Type[ips.Length];

            for (int i = 0; i < ips.Length; i++)
                result[i] = ips[i].ParameterType;
            return result;
        }

        public static Type[] GetParameterTypes (this MethodInfo p) {
            var parameters = p.GetParameters();
            var result = new Type[parameters.Length];

            for (int i = 0; i < parameters.Length; i++)
                result[i] = parameters[i].ParameterType;
            return result;
        }

        public static bool IsIndexer (this PropertyInfo prop) {
            return prop.GetIndexParameterTypes().Length != 0;
        }

        /// <summary>
        /// Returns the first public property that takes any index parameters, or null when the type
        /// has none.
        /// </summary>
        public static PropertyInfo GetIndexer(this Type type) {
            var props = type.GetProperties();
            foreach (var prop in props) {
                if (prop.GetIndexParameterTypes().Length != 0)
                    return prop;
            }

            return null;
        }

        public static PropertyInfo GetIndexer(this Type type, Type argumentType) {
            var props = type.GetProperties();
            foreach (var prop in props) {
                var args = prop.GetIndexParameterTypes();
                // The match needs exactly one index parameter of exactly argumentType; an indexer
                // taking a base type or interface of argumentType is not returned.
                if (args.Length == 1 && args[0] == argumentType)
                    return prop;
            }

            return null;
        }

        public static bool HasDefaultConstructor(this Type type) {
            // Looks for a public instance constructor with an empty parameter list.
            return type.GetConstructor(new Type[0]) != null;
        }

        public static PropertyInfo GetInstanceProperty(this Type type, string name, bool ignoreCase = false) {
            // Resolves to the four-argument extension below, so a case-sensitive lookup finds only
            // properties declared on this type itself.
            return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public, ignoreCase);
        }

        public static MethodInfo GetInstanceMethod(this Type type, string name, bool ignoreCase = false) {
            return type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public, ignoreCase);
        }

        public static MethodInfo GetMethod(this Type type, string name, bool ignoreCase) {
            // Searches public instance and static members. The built-in GetMethod call below
            // throws AmbiguousMatchException when the name is overloaded.
            var bindingAttr = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

            if (ignoreCase)
                bindingAttr |= BindingFlags.IgnoreCase;

            return type.GetMethod(name, bindingAttr);
        }

        public static MethodInfo GetMethod(this Type type, string name, BindingFlags bindingAttr, bool ignoreCase) {
            // Both sides are lowercased invariantly, so "tostring" matches "ToString".
            if (ignoreCase)
                name = name.ToLowerInvariant();

            // Adding IgnoreCase here does not decide the match; the loop below compares names
            // itself.
            var matches = type.GetMethods((ignoreCase) ? (bindingAttr | BindingFlags.IgnoreCase) : bindingAttr);

            foreach (var match in matches) {
                if (ignoreCase) {
                    if (match.Name.ToLowerInvariant() == name)
                        return match;
                } else {
                    // Case-sensitive matches must be declared on this exact type, so a method
                    // inherited from a base class returns null, while a case-insensitive search
                    // accepts it.
                    if (match.Name == name && match.DeclaringType == type)
                        return match;
                }
            }

            return null;
        }

        public static PropertyInfo GetProperty(this Type type, string name, BindingFlags bindingAttr, bool ignoreCase) {
            if (ignoreCase)
                name = name.ToLowerInvariant();

            var matches = type.GetProperties((ignoreCase) ? (bindingAttr | BindingFlags.IgnoreCase) : bindingAttr);

            foreach (var match in matches) {
                if (ignoreCase) {
                    if (match.Name.ToLowerInvariant() == name)
                        return match;
                } else {
                    // Like GetMethod above, an exact-case match must be declared on this type, and
                    // inherited properties are skipped.
                    if (match.Name == name && match.DeclaringType == type)
                        return match;
                }
            }

            return null;
        }

        public static bool IsGenericDictionary(this Type type) {
            // Needs two generic arguments and the non-generic IDictionary interface.
            // Dictionary<K,V> passes, but the IDictionary<K,V> interface type does not, since it
            // does not list IDictionary among its interfaces.
            return type.IsGenericType && type.GetGenericArguments().Length == 2 && type.GetInterfaces().Contains(typeof(System.Collections.IDictionary));
        }

        public static bool IsGenericList(this Type type) {
            // List<T> passes, but arrays do not, since they are not generic types.
            return type.IsGenericType && type.GetGenericArguments().Length == 1 && type.GetInterfaces().Contains(typeof(System.Collections.IList));
        }
    }
}
