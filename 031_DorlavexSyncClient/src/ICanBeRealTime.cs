/*
 * Incremental settings are a public contract. Real-time items also need high-water-mark fields, a
 * Guid and a real-time flag.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    public interface ICanBeIncremental
    {
        List<string> IncrementalDataColumnNames { get; set; }

        string IncrementalProcessType { get; set; }
    }

    internal interface ICanBeRealTime : ICanBeIncremental, ICanHaveHwm
    {
        Guid Guid { get; }

        bool IsRealTime { get; }
    }
}
