/*
 * Checks two subscription job rules on their own. ShouldSendBasedOnResults.Evaluate is driven by a
 * table of test, alert, suppression and row-count inputs. The test also checks the short schedule
 * text GenerateForAlert builds for an alert subscription that has no statuses.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;
using Dorlavex.Models.Subscriptions;
using Dorlavex.MultiLingual.LanguageResources;
using Xunit;

namespace Dorlavex.Tests.Web.Jobs
{
    /// <summary>
    /// Whether the subscription job sends an e-mail for a run's result.
    /// </summary>
    public class SubscriptionJobRulesTests
    {
        /// <summary>
        /// Only the first row skips: suppression is on, there are zero rows, and it is neither a
        /// test nor an alert. Changing just one input (three rows, suppression off, a test run, or
        /// an alert) turns it into a send.
        /// </summary>
        [Theory]
        [InlineData(false, false, true, 0, false)]
        [InlineData(false, false, true, 3, true)]
        [InlineData(false, false, false, 0, true)]
        [InlineData(true, false, true, 0, true)]
        [InlineData(false, true, true, 0, true)]
        public void An_empty_result_is_skipped_only_when_suppressed_and_not_a_test_or_alert(bool isTest, bool isAlert, bool suppressOnEmptyResult, int rowCount, bool expected)
        {
            Assert.Equal(expected, ShouldSendBasedOnResults.Evaluate(isTest, isAlert, suppressOnEmptyResult, rowCount));
        }

        [Fact]
        public void An_alert_with_no_statuses_gets_the_no_status_short_text()
        {
            var subscription = new TestSubscription { Schedule = new SubscribeSchedule { Frequency = "Daily", AlertStatuses = new List<string>() } };

            Assert.Equal(Language.SubscriptionEmail_ScheduleText_AlertNoStatuses, SubscriptionFrequencyShortTextGenerator.GenerateForAlert(subscription));
        }
    }
}
