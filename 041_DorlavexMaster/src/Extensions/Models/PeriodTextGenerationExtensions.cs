/*
 * Builds a localised label for a defined period. The label shows the current and previous ranges
 * as metadata moment names, plus the budget range when one is set.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query;
using Dorlavex.Query.Extensions;
using System;

namespace Dorlavex.Master.Extensions.Models;

public static class PeriodTextGenerationExtensions
{
    public static string TranslatedPeriodText(this IDefinedPeriod definedPeriod, DatabaseMetadata databaseMetadata, DateTime offsetFromDate)
    {
        // Budget text appears only when both BudgetStartActual and BudgetEndActual have values.
        bool hasBudgetVariance = definedPeriod.BudgetStartActual.HasValue && definedPeriod.BudgetEndActual.HasValue;

        Moment currentStart = definedPeriod.GetCurrentStartAsMetadataMoment(databaseMetadata, offsetFromDate);
        Moment currentEnd = definedPeriod.GetCurrentEndAsMetadataMoment(databaseMetadata, offsetFromDate);
        Moment previousStart = definedPeriod.GetPreviousStartAsMetadataMoment(databaseMetadata, offsetFromDate);
        Moment previousEnd = definedPeriod.GetPreviousEndAsMetadataMoment(databaseMetadata, offsetFromDate);
        string budgetPeriod = "";
        // If any current or previous moment cannot be resolved, the whole label becomes the Error
        // resource instead of a partial text.
        if (currentStart == null || currentEnd == null || previousStart == null || previousEnd == null)
        {
            return Language.Error;
        }

        if (hasBudgetVariance)
        {
            Moment budgetStart = definedPeriod.GetBudgetStartAsMetadataMoment(databaseMetadata, offsetFromDate);
            Moment budgetEnd = definedPeriod.GetBudgetEndAsMetadataMoment(databaseMetadata, offsetFromDate);
            // Matching budget names give one name; otherwise the label is "start to end" with the
            // To resource lowercased. For example, B1 and B3 give "B1 to b3"-style text built from
            // those names.
            string budget = budgetStart.Name != budgetEnd.Name ? $"{budgetStart.Name} {Language.To.ToLower()} {budgetEnd.Name}" : $"{budgetStart.Name}";
            budgetPeriod = $" ({Language.Budget}: {budget})";
        }

        // The short form needs both ranges to collapse. If current Q2 to Q2 but previous Q1 to Q2,
        // the full range form is used for both.
        if (currentStart.Name == currentEnd.Name && previousStart.Name == previousEnd.Name)
        {
            return $"{Language.Current}: {currentStart.Name} ({Language.Previous}: {previousStart.Name}){budgetPeriod}";
        }
        else
        {
            return $"{Language.Current}: {currentStart.Name} {Language.To.ToLower()} {currentEnd.Name} ({Language.Previous}: {previousStart.Name} {Language.To.ToLower()} {previousEnd.Name}){budgetPeriod}";
        }
    }
}
