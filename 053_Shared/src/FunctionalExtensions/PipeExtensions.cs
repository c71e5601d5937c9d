using System;

namespace Shared.FunctionalExtensions
{
    public static class PipeExtensions
    {
        /// <summary>Passes the value on to a function: a.To(f) is f(a).</summary>
        public static TResult To<T, TResult>(this T source, Func<T, TResult> func) => func(source);
    }
}
