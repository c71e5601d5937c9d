/*
 * Checks the CRM utilities that build grid requests for overdue activities and for activities in a
 * date range, and the relative link made for an entity. Filters are nested groups, so the tests
 * flatten them to leaf conditions with Leaves before looking for a column, type or value. The
 * template test compiles the stored Handlebars agenda template and renders it with anonymous day
 * objects and the language dictionary. It then looks for the greeting, the day titles, the counts
 * and the links in the HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.CRM.Models;
using Dorlavex.Models.CRM;
using Dorlavex.MultiLingual.LanguageResources;
using HandlebarsDotNet;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The grid requests, links and template of the CRM agenda email and activity notifications.
    /// </summary>
    public class CRMAgendaTests
    {
        private static readonly CRMUser User = new CRMUser { ID = 7, Username = "user7" };

        /// <summary>
        /// Recursive: a filter with null GroupedFilters is a leaf, and otherwise the leaves of each
        /// child are concatenated. The top-level Grouping and child count are checked separately.
        /// </summary>
        private static IEnumerable<Filter> Leaves(Filter filter) =>
            filter.GroupedFilters == null ? new[] { filter } : filter.GroupedFilters.SelectMany(Leaves);

        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 4)]
        public void Overdue_request_is_the_users_unresolved_past_activities_bounded_by_the_threshold(bool hasThreshold, int conditions)
        {
            // Without a threshold the top group is expected to hold three conditions, and with one
            // it holds four. DateTime equality compares ticks and ignores Kind, so the Utc-marked
            // expected value matches the same instant whatever kind the request stores.
            var threshold = hasThreshold ? new DateTime(2024, 1, 1) : (DateTime?)null;

            var request = CRMUtilities.NewGridRequestForOverdueActivities(User, threshold, 10);

            // Take comes straight from the last argument, 10, results sort on the date column, and
            // the top group joins its conditions with And.
            Assert.Equal((10, "date", "And"), (request.Take, request.SortColumn, request.Filter.Grouping));
            Assert.Equal(conditions, request.Filter.GroupedFilters.Count);
            Assert.Contains(Leaves(request.Filter), f => f.Column == "owner.id" && Equals(f.Value1, 7));
            Assert.Contains(Leaves(request.Filter), f => f.Column == "status.isresolved" && Equals(f.Value1, false));
            Assert.Equal(hasThreshold, Leaves(request.Filter).Any(f => f.Type == "GreaterThanOrEqualTo" && Equals(f.Value1, new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc))));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Date_range_request_covers_the_range_and_only_owned_activities_when_asked(bool onlyOwned)
        {
            var start = new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc);
            // The end is one minute short of two days after the start, so the inclusive Between
            // covers exactly two whole days.
            var end = start.AddDays(2).AddMinutes(-1);

            var request = CRMUtilities.NewActivitiesGridRequestForUserAndDateRange(User, start, end, onlyOwned);

            Assert.Equal(new[] { "ID" }, request.Columns);
            Assert.Contains(Leaves(request.Filter), f => f.Column == "date" && f.Type == "Between" && Equals(f.Value1, start) && Equals(f.Value2, end));
            // The owner filter is expected exactly when onlyOwned is true, and never otherwise.
            Assert.Equal(onlyOwned, Leaves(request.Filter).Any(f => f.Column == "owner.id"));
        }

        [Fact]
        public void Entity_links_resolve_under_the_application_url()
        {
            // The generated URI is relative, so resolving it against a base gives the CRM area's
            // Activity Index path with the ID 12 as its last segment.
            var url = new Uri(new Uri("https://acme.example.com"), CRMUtilities.GenerateRelativeUriForEntity("Activity", 12)).ToString();

            Assert.Equal("https://acme.example.com/CRM/Activity/Index/12", url);
        }

        [Fact]
        public void Agenda_template_renders_each_day_its_activities_and_the_links()
        {
            var template = Handlebars.Compile(Dorlavex.Content.email.EmailTemplates.CRMAgenda);

            // The first day is overdue, with 14 results and more to show. The second day has none.
            // The asserts expect the count in the title, the activity link, and both the view-more
            // and view link texts from the language resources.
            var html = template(new
            {
                Days = new List<object>
                {
                    new { Title = "Overdue", Overdue = true, TotalResults = 14, HasMoreResults = true, Activities = new List<AgendaActivity> { new AgendaActivity { Subject = "Call back", Time = "01/03/2024 09:00", Url = "https://acme.example.com/CRM/Activity/Index/3" } } },
                    new { Title = "Friday 1 March", Overdue = false, TotalResults = 0, HasMoreResults = false, Activities = new List<AgendaActivity>() }
                },
                Language = Language.AsDictionary(),
                ViewUrl = "https://acme.example.com/CRM/Home/Agenda",
                Greeting = "Hi Ann"
            });

            Assert.Contains("Hi Ann", html);
            Assert.Contains("Overdue (14)", html);
            Assert.Contains("<a href=\"https://acme.example.com/CRM/Activity/Index/3\">Call back</a>", html);
            Assert.Contains("Friday 1 March", html);
            Assert.Contains(">" + Language.ViewMoreInCRMMyAgenda + "</a>", html);
            Assert.Contains(">" + Language.ViewInCRMMyAgenda + "</a>", html);
        }
    }
}
