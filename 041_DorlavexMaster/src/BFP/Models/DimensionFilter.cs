/*
 * Filter on one dimension, identified by name and an optional global ID, with a list of filter
 * values.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.BFP.Models
{
    public class DimensionFilter
    {
        public string? Dimension { get; set; }
        public Guid? GlobalId { get; set; }
        public IEnumerable<string?>? Filters { get; set; }
    }
}
