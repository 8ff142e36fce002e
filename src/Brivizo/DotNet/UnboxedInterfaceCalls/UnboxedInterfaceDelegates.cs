/*
 * Declares two families of delegate types shaped alike: each takes the struct as a ref first
 * parameter, then its arguments in type-parameter order. UnboxedInterfaceFunc covers zero to
 * thirteen arguments and returns TResult, named last among the type parameters;
 * UnboxedInterfaceAction returns nothing and covers two to fourteen arguments, so there is no
 * action form with none or one. The types differ only in generic arity, so the count of type
 * arguments alone picks the shape.
 */
namespace Brivizo.DotNet.UnboxedInterfaceCalls {
    /// <summary>
    /// The typed delegates that InterfaceFunc and InterfaceAction close their routing methods over:
    /// the struct comes by reference, so an interface call on it needs no boxed copy.
    /// </summary>
    public delegate TResult UnboxedInterfaceFunc<TStruct, TResult>(ref TStruct obj);
    /// <summary>
    /// Type arguments map in order: UnboxedInterfaceFunc&lt;S, int, bool&gt; takes (ref S obj, int
    /// a1) and returns bool. Because obj is by reference, a method bound to it can change fields of
    /// the caller's struct variable and the change remains after the call.
    /// </summary>
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, TResult>(ref TStruct obj, T1 a1);
    /// <summary>
    /// Same pattern with two arguments; each following declaration adds one more Tn before TResult.
    /// </summary>
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, TResult>(ref TStruct obj, T1 a1, T2 a2);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11);
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11, T12 a12);
    /// <summary>
    /// The widest Func form, thirteen arguments. No type parameter carries in or out, so an
    /// UnboxedInterfaceFunc&lt;S, string&gt; is not assignable to UnboxedInterfaceFunc&lt;S,
    /// object&gt;; the types must match exactly.
    /// </summary>
    public delegate TResult UnboxedInterfaceFunc<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResult>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11, T12 a12, T13 a13);
    /// <summary>
    /// The first Action form takes two arguments besides obj; the declarations below add one
    /// argument each.
    /// </summary>
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2>(ref TStruct obj, T1 a1, T2 a2);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3>(ref TStruct obj, T1 a1, T2 a2, T3 a3);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11, T12 a12);
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11, T12 a12, T13 a13);
    /// <summary>
    /// The widest Action form, fourteen arguments besides obj, one more than the widest Func form.
    /// </summary>
    public delegate void UnboxedInterfaceAction<TStruct, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(ref TStruct obj, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7, T8 a8, T9 a9, T10 a10, T11 a11, T12 a12, T13 a13, T14 a14);
}
