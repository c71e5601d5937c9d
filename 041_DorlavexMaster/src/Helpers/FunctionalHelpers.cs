/*
 * Small generic helpers: Pair builds a two-value tuple, and Identity returns its argument
 * unchanged.
 */
using System;

namespace Dorlavex.Master.Helpers;

public static class FunctionalHelpers
{
    public static ValueTuple<A, B> Pair<A, B>(A a, B b)
    {
        return new ValueTuple<A, B>(a, b);
    }
    public static A Identity<A>(A a) => a;
}
