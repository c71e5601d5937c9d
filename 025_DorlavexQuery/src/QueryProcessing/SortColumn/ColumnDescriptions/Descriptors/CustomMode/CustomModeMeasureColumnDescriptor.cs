using static Dorlavex.QueryModels.QueryXml;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions.Descriptors.CustomMode
{
    /// <summary>
    /// Custom mode describes each query column by its header alone, in the query's column order.
    /// </summary>
    internal class CustomModeMeasureColumnDescriptor : IColumnDescriptor
    {
        public List<ColumnDescription> Describe(SortColumnIndexQuery query)
        {
            return query.Query.Columns.Select(column =>
            {
                var columnDescription = new ColumnDescription
                {
                    Name = column.Header,
                    ColumnType = DescriptionColumnType.Measure
                };

                // Determine if this is a special column header that requires us to use a regex to replace
                // the values with periods.
                bool specialCaseColumnheaders = Regex.Match(column.Header.ToLower(),
                    @".*(\{fdate\}|\{tdate\}).*").Success;

                if (specialCaseColumnheaders)
                {
                    // For custom mode (this mode), the columns have no indication of which dimensions
                    // they were selected from.  The result set is already exactly what the client expects, unlike other modes
                    // they simply need to know WHEN each result value is for, and the NAME of that time period. 
                    // e.g. Jan 2020 1234
                    //
                    // In the case of performing substitutions on fdate and tdate then, we do it on a cell by cell basis
                    // by utilising another cell to provide the period details.
                    var details = new List<string>();
                    // Each present data point adds a tagged part (B, V or L). If none is present,
                    // the placeholder is an empty string.
                    if (column.DataPointBase != null)
                    {
                        details.Add("B:" + DescribePeriod(column.DataPointBase));
                    }

                    if (column.DataPointVariance != null)
                    {
                        details.Add("V:" + DescribePeriod(column.DataPointVariance));

                    }

                    // An empty list adds no part, in the same way as a null list.
                    if (column.DataPointList != null && column.DataPointList.Count > 0)
                    {
                        details.Add("L:" + string.Join(",", column.DataPointList.Select(DescribePeriod)));
                    }

                    // Only headers with date tokens get a measure description; all other columns
                    // leave it null.
                    columnDescription.MeasureColumnDescription = new MeasureColumnDescription()
                    {
                        Period = new PeriodDescription()
                        {
                            Placeholder = string.Join(";", details)
                        }
                    };
                }

                return columnDescription;
            }).ToList();

        }

        /// <summary>
        /// A period with both moments set becomes "start-end". Otherwise a positive DefinedPeriodID
        /// becomes "DEFINED:id", and anything else becomes "DEFAULT".
        /// </summary>
        private string DescribePeriod(DataPoint period)
        {
            if (period.MomentStart != null && period.MomentEnd != null)
            {
                var start = GetMomentPlaceholder(period.MomentStart);
                var end = GetMomentPlaceholder(period.MomentEnd);

                return start + "-" + end;
            }
            else if (period.DefinedPeriodID > 0)
            {
                return $"DEFINED:{period.DefinedPeriodID}";
            }
            else
            {
                return "DEFAULT";
            }
        }

        /// <summary>
        /// An offset moment is shown as "(offset,periodTypeId,offsetType)", with a null type
        /// written as NONE. A fixed moment is shown as "(day/month/year)", for example
        /// "(1/2/2020)".
        /// </summary>
        private string GetMomentPlaceholder(Moment moment)
        {
            if (moment.IsOffset)
            {
                return $"({moment.Offset},{moment.OffsetPeriodTypeID},{moment.OffsetType ?? "NONE"})";
            }
            else
            {
                return $"({moment.Day}/{moment.Month}/{moment.Year})";
            }
        }
    }
}
