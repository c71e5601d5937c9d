using System;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// A defined period saved from a query's current and variance spans: the period type follows the
    /// span's type, the endpoints become actual dates covering whole years, months or days, and any
    /// offset an endpoint had is cleared.
    /// </summary>
    public class DefinedPeriodSpanTests
    {
        private static DefinedPeriod OffsetPeriod() => new DefinedPeriod
        {
            CurrentStartIsOffset = true, CurrentStartOffset = -1, CurrentStartOffsetType = "Relative", CurrentStartOffsetPeriodTypeID = -2,
            CurrentEndIsOffset = true, CurrentEndOffset = 0,
            PreviousStartIsOffset = true, PreviousStartOffset = -13,
            PreviousEndIsOffset = true, PreviousEndOffset = -12,
        };

        public static TheoryData<QueryXml.Period, QueryXml.Period, int, string, string, string, string> Spans => new()
        {
            { new QueryXml.Period(2023, 2024), new QueryXml.Period(2021, 2022), -3, "2023-01-01", "2024-12-31", "2021-01-01", "2022-12-31" },
            // month ends are the last day of the month, leap day included
            { new QueryXml.Period(2024, 1, 2024, 2), new QueryXml.Period(2023, 11, 2023, 12), -2, "2024-01-01", "2024-02-29", "2023-11-01", "2023-12-31" },
            { new QueryXml.Period(2024, 3, 5, 2024, 3, 9), new QueryXml.Period(2023, 3, 5, 2023, 3, 9), -1, "2024-03-05", "2024-03-09", "2023-03-05", "2023-03-09" },
        };

        [Theory]
        [MemberData(nameof(Spans))]
        public void Spans_become_actual_endpoints(QueryXml.Period current, QueryXml.Period variance, int periodTypeId,
            string currentStart, string currentEnd, string previousStart, string previousEnd)
        {
            var period = OffsetPeriod();

            period.SetFromQueryXmlSpans(current, variance, null);

            Assert.Equal(periodTypeId, period.PeriodTypeID);
            Assert.Equal(DateTime.Parse(currentStart), period.CurrentStartActual);
            Assert.Equal(DateTime.Parse(currentEnd), period.CurrentEndActual);
            Assert.Equal(DateTime.Parse(previousStart), period.PreviousStartActual);
            Assert.Equal(DateTime.Parse(previousEnd), period.PreviousEndActual);
            Assert.False(period.CurrentStartIsOffset || period.CurrentEndIsOffset || period.PreviousStartIsOffset || period.PreviousEndIsOffset);
            Assert.Null(period.CurrentStartOffset);
            Assert.Null(period.CurrentStartOffsetType);
            Assert.Null(period.CurrentStartOffsetPeriodTypeID);
            Assert.Null(period.PreviousEndOffset);
        }
    }
}
