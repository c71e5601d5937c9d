/*
 * Builds plain-text, tab-indented summaries of a query's matrix and selection criteria, and turns
 * a period's year, month and day parts into nullable dates. MatrixText prints one dimension
 * heading and then every entity from all matrix criteria. The list form of SelectionText writes
 * each criteria's dimension and then the text from the single-criteria form. That form switches on
 * the criteria type and calls itself for nested selections. Entity names pass through HtmlDecode
 * before output, and no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Shared.Extensions;
using System.Linq;
using System.Text;

namespace Dorlavex.Master.Extensions;

public static class QueryXmlExtensions
{    public static string MatrixText(this QueryXml.MatrixXml matrixXml)
    {
        var str = "";
        if (matrixXml == null || matrixXml.CriteriaList.Count == 0)
            return str;

        // Only the first criteria's dimension is written, as the heading for the entities gathered
        // from every criteria in the list.
        str += matrixXml.CriteriaList[0].Dimension + "\n";

        foreach (var entity in matrixXml.CriteriaList.SelectMany(c => c.Entities))
        {
            // Each entity gives one line, such as a tab, the link, then the decoded name in
            // brackets.
            str += "\t" + entity.Link + " (" + entity.Name.HtmlDecode() + ")\n";
        }
        return str;
    }
    
    public static string SelectionText(this List<Criteria> selections)
    {
        var str = "";
        if (selections == null || selections.Count == 0)
            return str;
        foreach (var selection in selections)
        {
            // Each selection gives its dimension line, then its type-specific text (which starts
            // with a tab), then a blank-line separator.
            str += selection.Dimension + "\n";
            str += selection.SelectionText();
            str += "\n";
        }
        return str;
    }

    public static string SelectionText(this Criteria criteria)
    {
        // Each branch returns text that starts with a tab; a type with no case gives an empty
        // string, so it adds nothing to the summary.
        switch (criteria.Type)
        {
            case CriteriaType.Entity:
                // A NotEquals condition labels the entity list as Excluded; any other condition
                // labels it as Selected.
                var selText = criteria.Condition == Condition.NotEquals ? "Excluded" : "Selected";
                var builder = new StringBuilder();
                // For example, two entities under NotEquals give the header "Excluded (2)", then
                // each entity on its own line indented by two tabs.
                builder.AppendFormat("\t{0} ({1})", selText, criteria.Entities.Count);
                foreach (var entity in criteria.Entities)
                {
                    builder.AppendFormat("\n\t\t{0} ({1})", entity.Link, entity.Name.HtmlDecode());
                }
                return builder.ToString();
            case CriteriaType.Property:
                // Only the first property is shown, and First throws if Properties is empty.
                var propertyName = criteria.Properties.First().Name;
                return "\t" + string.Format("{0} ({1} {2} '{3}')", "Properties", propertyName, criteria.SearchType, criteria.Search1);
            case CriteriaType.DataPoint:
                
                // The checks run in order: variance first, then the base data point, then the
                // Measures list, then a bare condition. The variance branch also reads
                // DataPointBase's measure name.
                if (criteria.DataPointVariance != null)
                {
                    // A percentage variance puts "%" between the base and variance measure names;
                    // otherwise it puts "-".
                    var varianceSign = criteria.PercentageVariance ? "%" : "-";
                    return "\t" + string.Format("{0} (({1} {2} {3}) {4} {5})", "Variance", criteria.DataPointBase.Measure.Name, varianceSign, criteria.DataPointVariance.Measure.Name,
                        criteria.Condition, criteria.Value);
                }
                if (criteria.DataPointBase != null)
                {
                    var measureName = criteria.DataPointBase.Measure.Name;
                    return "\t" + string.Format("{0} ({1} {2} {3})", "Measure", measureName, criteria.Condition, criteria.Value);
                }
                if (criteria.Measures.Count > 0)
                {
                    var measureName = criteria.Measures[0].Name;
                    return "\t" + string.Format("{0} ({1} {2} {3})", "Measure", measureName, criteria.Condition, criteria.Value);
                }
                // With no data point or measure, only the condition and value are shown.
                return "\t" + string.Format("{0} ({1} {2})", "Measure",  criteria.Condition, criteria.Value);
            case CriteriaType.Selection:
                    var str = "";
                    // Nested selections recurse through this method. Each result gets one more
                    // leading tab and ends with a newline.
                    foreach (var selection in criteria.Selections)
                    {
                        str += "\t" + selection.SelectionText() + "\n";
                    }
                    return str;
            case CriteriaType.ResultCount:
                return "\t" + string.Format("{0} ({1})", "Count", criteria.Count);
            case CriteriaType.Expression:
                return "\t" + string.Format("{0} ('{1}' {2} {3})", "Calculation", criteria.Expression, criteria.Condition, criteria.Value);
            default:
                return "";
        }
    }

    public static DateTime? GetStartDateTime(this Period period)
    {
        // Null unless all three start parts are non-zero; a non-zero but invalid part, such as
        // month 13, makes the DateTime constructor throw.
        if (period.StartYear != 0 && period.StartMonth != 0 && period.StartDay != 0)
        {
            return new DateTime(period.StartYear, period.StartMonth, period.StartDay);
        }

        return null;
    }
    
    public static DateTime? GetEndDateTime(this Period period)
    {
        // Uses the same rule as the start date, applied to the end parts.
        if (period.EndYear != 0 && period.EndMonth != 0 && period.EndDay != 0)
        {
            return new DateTime(period.EndYear, period.EndMonth, period.EndDay);
        }

        return null;
    }
}
