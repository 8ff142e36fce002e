/*
 * Converts a value to T through Convert.ChangeType, then casts the returned object to T.
 */
using System;


namespace Brivizo;


public static class TypeHelper
{
    public static T Convert<T>(object o) => (T)System.Convert.ChangeType(o, typeof(T));
}
