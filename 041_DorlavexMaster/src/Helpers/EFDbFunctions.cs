/*
 * Maps DiffMilliseconds to the EDM canonical function so LINQ to Entities can translate it into
 * SQL, while the local body returns timeValue2 minus timeValue1 in milliseconds, or null if either
 * is null.
 */
using System;
using System.Data.Entity;

namespace Dorlavex.Master.Helpers;

internal static class EFDbFunctions
{
    [DbFunction("Edm", "DiffMilliseconds")]
    public static int? DiffMilliseconds(DateTime? timeValue1, DateTime? timeValue2)
    {
        if (timeValue1 != null && timeValue2 != null) return (int?)timeValue2.Value.Subtract(timeValue1.Value).TotalMilliseconds;
        return null;
    }
}
