/*
 * Abstract base that requires each subclass to supply a typed Equals against another instance of
 * its own type.
 */
using System.Runtime.CompilerServices;

public abstract class BaseCheckEqualityComparerClass<T> where T : BaseCheckEqualityComparerClass<T>
{
    public abstract bool Equals(T data);

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected BaseCheckEqualityComparerClass()
    {
    }
}
