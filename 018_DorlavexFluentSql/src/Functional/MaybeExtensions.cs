/*
 * Turns an optional int or long into an optional string with ToString; a value that is None stays
 * None.
 */
using System;
using CSharpFunctionalExtensions;

// ReSharper disable once CheckNamespace
namespace Dorlavex.FluentSql.Functional
{
    public static class MaybeExtensions
    {
        public static Maybe<string> MapToString(this Maybe<int> value)
        {
            return value.Map((v) => v.ToString());
        }

        public static Maybe<string> MapToString(this Maybe<Int64> value)
        {
            return value.Map((v) => v.ToString());
        }
    }
}
