/*
 * Supplies the cash-flow summary rows, and each access builds a new list. Each Calculation has one
 * letter per SubstituteValues entry, in order, and the second row uses the first row's name as one
 * of its values.
 */
using Dorlavex.QueryModels;
using System.Collections.Generic;

namespace Dorlavex.Query.Finance;

public static class SummaryRowDefinitions
{
    public static List<SummaryRow> CashFlow => new()
    {
        new SummaryRow
        {
            Name = "Total net cash from activities",
            Calculation = "a+b+c",
            SubstituteValues = new List<string>
            {
                "Operating",
                "Investing",
                "Financing"
            }
        },
        new SummaryRow
        {
            Name = "Cash at end of period",
            Calculation = "a+b",
            SubstituteValues = new List<string>
            {
                "Cash at start of period",
                "Total net cash from activities"
            }
        }
    };
}
