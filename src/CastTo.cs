/*
 * Converts a value from S to T with a checked conversion that is built as an expression tree and
 * compiled only once for each S and T pair.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

public static class CastTo<T>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static T From<S>(S s)
    {
        return CastTo<T>.Cache<S>.caster(s);
    }

    private static class Cache<S>
    {
        /// <summary>
        /// Runs when Cache&lt;S&gt; is first used; if no conversion exists from S to T, building it
        /// throws, and that throw surfaces as a TypeInitializationException.
        /// </summary>
        public static readonly Func<S, T> caster = CastTo<T>.Cache<S>.Get();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Func<S, T> Get()
        {
            ParameterExpression parameter = Expression.Parameter(typeof(S), "s");
            // ConvertChecked throws OverflowException when a numeric value does not fit, for
            // example int 300 to byte.
            return Expression.Lambda<Func<S, T>>(Expression.ConvertChecked(parameter, typeof(T)), 
                new ParameterExpression[] { parameter }).Compile();
        }
    }
}
