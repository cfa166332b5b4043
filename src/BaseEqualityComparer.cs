/*
 * Compares struct values by reducing each one to an int through Extension.Toint, which also serves
 * as the hash.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public abstract class BaseEqualityComparer<T> : IEqualityComparer<T> where T : struct
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected BaseEqualityComparer()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Equals(T x, T y)
    {
        // Equality is defined through GetHashCode, so the two methods always agree.
        return this.GetHashCode(x) == this.GetHashCode(y);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetHashCode(T x)
    {
        return Extension.Toint<T>(x);
    }
}
