/*
 * Checks that a number filter's text value becomes a numeric SQL parameter read with a decimal
 * point, even when the thread culture reads numbers differently.
 */
using System.Globalization;
using System.Threading;
using Dorlavex.Master.Models.Project;
using Xunit;

namespace Dorlavex.Tests.MasterProject
{
    /// <summary>
    /// A data item's filters become SQL parameters of the column's type.
    /// </summary>
    public class DataItemFilterTests
    {
        [Fact]
        public void A_number_filter_reads_a_decimal_point_whatever_the_culture()
        {
            var item = new DataItems();
            item.filters.Add(new Filter { condition = "greater than", dataType = "number", property = "Amount", value = "1.5" });
            var culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so parsing "1.5" with the
            // current culture would not give 1.5.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, Assert.Single(item.Filters.GetParameters()).Value);
            }
            finally
            {
                // Restoring the culture in finally keeps the change from leaking into other tests
                // on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
