/*
 * Builds a SyncFailureNotificationEmail from a sync-ended event, the source, its failed items and
 * one receiver. Delegates capture sent mail and raised events, and then Send is called. The test
 * checks that exactly one email goes to the receiver, that it links the source under the
 * application URL, and that no events are raised.
 */
using System;
using System.Collections.Generic;
using Dorlavex.EventHandlers;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.Events;
using Xunit;

namespace Dorlavex.Tests.Web
{
    /// <summary>
    /// The sync failure email: one rendered email per receiver, with links under the application URL.
    /// </summary>
    public class SyncFailureNotificationEmailTests
    {
        [Fact]
        public void Sends_each_receiver_an_email_naming_the_source_and_its_failed_items()
        {
            var sent = new List<(string To, string Subject, string Body)>();
            var events = new List<global::Shared.EventBus.IEvent>();
            var syncEnded = new SyncSourceSyncEndedEvent("acme", 5, "Xero", "Failed", 11, new DateTime(2024, 3, 1, 9, 30, 0, DateTimeKind.Utc), false);
            var receivers = new List<SyncFailureNotificationEmail.Receiver>
            {
                new SyncFailureNotificationEmail.Receiver { Culture = "en-GB", Email = "ann@acme.example.com", TimeZoneInfo = TimeZoneInfo.Utc, Username = "ann" }
            };

            // The items are passed Invoices first, but the body is expected to list Bills before
            // Invoices, so the list does not follow input order.
            new SyncFailureNotificationEmail(syncEnded, new SourceDto { ID = 5, Name = "Xero" }, new[] { new ItemDto { Name = "Invoices" }, new ItemDto { Name = "Bills" } },
                receivers, "https://acme.example.com/", (to, subject, body) => sent.Add((to, subject, body)), events.Add).Send();

            Assert.Empty(events);
            var email = Assert.Single(sent);
            Assert.Equal("ann@acme.example.com", email.To);
            Assert.EndsWith("[Xero]", email.Subject);
            Assert.Contains("<a href=\"https://acme.example.com/Administration/SyncSource/Index/5\">Xero</a>", email.Body);
            // The receiver's time zone is UTC, so the event's time appears in the body unshifted.
            Assert.Contains("2024-03-01 09:30", email.Body);
            Assert.True(email.Body.IndexOf("<li>Bills</li>", StringComparison.Ordinal) < email.Body.IndexOf("<li>Invoices</li>", StringComparison.Ordinal));
        }
    }
}
