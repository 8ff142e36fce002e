/*
 * Pairs a delegate with the object it is bound to, so the pair can be compared and hashed as one
 * value.
 */
using System;

namespace Brivizo;

public readonly struct DelegateWrapper<TDel> : IEquatable<DelegateWrapper<TDel>>
    where TDel : class
{
    public readonly TDel Delegate;
    public readonly object? Target;

    public DelegateWrapper(TDel del, object? target)
    {
        if (del == null)
            throw new ArgumentNullException(nameof(del));
        // A class constraint does not require a delegate type, so this is checked at run time.
        if (!typeof(Delegate).IsAssignableFrom(typeof (TDel)))
            throw new ArgumentException("Delegate wrapper TDel value must be a Delegate.", nameof(del));
        // target must be the very object the delegate is bound to, because != on object compares
        // references. A delegate to a static method needs null.
        if (((Delegate) (object) del).Target != target)
            throw new ArgumentException("Delegate wrapper target and delegate target mismatch.", nameof(target));
        Delegate = del;
        Target = target;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
            return false;
        if (obj is not DelegateWrapper<TDel> t)
            return false;
        // Both == here compare references, so distinct but equivalent delegate instances do not
        // match.
        if (t.Delegate == Delegate)
            return t.Target == Target;
        return false;
    }

    public bool Equals(DelegateWrapper<TDel> other)
    {
        if (Delegate == other.Delegate)
            return Target == other.Target;
        return false;
    }

    public override int GetHashCode()
    {
        if (Target == null)
            return ((object) Delegate).GetHashCode();
        // XOR of both hashes, which stays consistent with the reference equality used in Equals.
        return ((object) Delegate).GetHashCode() ^ Target.GetHashCode();
    }

    public static bool operator ==(DelegateWrapper<TDel> lhs, DelegateWrapper<TDel> rhs) =>
        lhs.Equals(rhs);

    public static bool operator !=(DelegateWrapper<TDel> lhs, DelegateWrapper<TDel> rhs) =>
        !lhs.Equals(rhs);
}
