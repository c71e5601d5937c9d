/*
 * One budget row: an optional period, plus string dimension values and decimal measure values,
 * each keyed by string.
 */
using System.Collections.Generic;
using Shared.Time;

namespace Dorlavex.Master.BFP.Models;

public class BudgetRecord
{
    public DateRange? Period { get; set; }
    public Dictionary<string, string>? Dimensions { get; set; }
    public Dictionary<string, decimal>? Measures { get; set; }
}
