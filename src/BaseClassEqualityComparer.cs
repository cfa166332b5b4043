/*
 * Lets the constrained class types serve as dictionary or set keys by handing both comparison and
 * hashing to the objects' own virtual overrides.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class BaseClassEqualityComparer<T, F> : IEqualityComparer<T> where T : BaseCheckEqualityComparerClass<F> where F : BaseCheckEqualityComparerClass<F>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BaseClassEqualityComparer() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Equals(T x, T y)
    {
        // Casting to object calls the virtual object.Equals, so the result follows that override
        // rather than the abstract Equals(F); a null x throws.
        return ((object)x).Equals((object)y);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetHashCode(T x)
    {
        return x.GetHashCode();
    }
}
