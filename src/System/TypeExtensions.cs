/*
 * Adds helpers for reading one attribute from an object or type, testing type kinds, and printing
 * readable generic type names. GetFriendlyName calls itself for each generic argument to build a
 * nested name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using Brivizo;

using NetType = System.Type;

namespace System {
    public static class TypeExtensions {

        public static T GetAttribute<T>(this object obj, bool inherit = false)
            where T : Attribute {

            return GetAttribute<T>(obj.GetType(), inherit);
        }

        public static T GetAttribute<T>(this Type type, bool inherit = false)
            where T : Attribute {

            // Returns the first attribute found, or null when there is none; it does not reject
            // duplicates the way GetCustomAttribute<T> does.
            return type.GetCustomAttributes(typeof(T), inherit).FirstOrDefault() as T;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool _IsValueType(this NetType type) {
            // Treats anything that is not a class, interface or array as a value type.
            return !(type.IsClass || type.IsInterface || type.IsArray);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool _IsGenericType(this NetType type) {
            return type.IsGenericType;
        }

        public static string GetFriendlyName(this Type type, bool full = false) {
            if (type._IsGenericType()) {
                // Cuts the arity suffix at the backtick and recurses on each argument.
                // Dictionary<string, List<int>> gives "Dictionary<String, List<Int32>>", and
                // arguments always use short names even when full is set.
                return (full ? type.FullName : type.Name).Split('`')[0] + "<" + string.Join(", ", type.GetGenericArguments().Select(x => x.GetFriendlyName())) + ">";
            } else {
                if (!full)
                    return type.Name;
                else
                    return type.FullName;
            }
        }
    }
}
