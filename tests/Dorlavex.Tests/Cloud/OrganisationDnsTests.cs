/*
 * Checks how OrganisationDnsContext creates, renames, deletes and reports an organisation's DNS
 * record. The calls go to a dictionary-backed zone that stands in for the DNS service and its
 * factory. Records are keyed by full record name and hold the target they point at. The zone can
 * be made unreachable to test the status reporting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Infrastructure;
using Dorlavex.Cloud.Models;
using Dorlavex.Identity;
using Xunit;

namespace Dorlavex.Tests.Cloud
{
    /// <summary>
    /// An organisation's DNS record through OrganisationDnsContext, over an in-memory zone in place of
    /// Route 53.
    /// </summary>
    public class OrganisationDnsTests
    {
        /// <summary>
        /// The target every correct organisation record must point at; it also serves as the
        /// expected value in the status cases.
        /// </summary>
        private const string LoadBalancer = "lb.example.net";

        /// <summary>
        /// Plays both the factory and the service; CreateAsync fails with an exception while
        /// Unreachable is set, which is how the tests simulate a DNS outage.
        /// </summary>
        private sealed class Zone : IDnsService, IDnsServiceFactory
        {
            public Dictionary<string, string> Records { get; } = new();
            public bool Unreachable { get; set; }

            public Task<IDnsService> CreateAsync() =>
                Unreachable ? Task.FromException<IDnsService>(new InvalidOperationException("no DNS")) : Task.FromResult<IDnsService>(this);

            /// <summary>
            /// Dictionary.Add throws on a duplicate name, so an overwrite test only keeps the old
            /// record if the context refuses before calling this.
            /// </summary>
            public Task CreateEntry(DnsEntry dnsEntry) { Records.Add(dnsEntry.Name.Value, dnsEntry.Value); return Task.CompletedTask; }

            public Task DeleteEntry(DnsEntry dnsEntry) { Records.Remove(dnsEntry.Name.Value); return Task.CompletedTask; }

            public Task UpdateEntry(DnsEntry oldDnsEntry, DnsEntry newDnsEntry)
            {
                Records.Remove(oldDnsEntry.Name.Value);
                Records.Add(newDnsEntry.Name.Value, newDnsEntry.Value);
                return Task.CompletedTask;
            }

            /// <summary>
            /// A name with no stored record comes back as None rather than an error.
            /// </summary>
            public Task<Maybe<DnsEntry>> GetEntryByName(RecordName recordName) =>
                Task.FromResult(Records.TryGetValue(recordName.Value, out var target) ? Maybe<DnsEntry>.From(new DnsEntry(recordName, target)) : Maybe<DnsEntry>.None);
        }

        /// <summary>
        /// xUnit builds a new test class instance per test, so every test starts with an empty
        /// zone.
        /// </summary>
        private readonly Zone _zone = new();

        /// <summary>
        /// The subdomain is put into the URL template, giving record names such as
        /// "acme.dorlavex.example." with a trailing dot.
        /// </summary>
        private OrganisationDnsContext Context() => new(_zone, LoadBalancer, "https://{0}.dorlavex.example/");

        [Fact]
        public async Task Creating_an_organisation_record_points_its_subdomain_at_the_load_balancer()
        {
            // "Acme" is given in mixed case but the record is expected under
            // "acme.dorlavex.example.", so the name is lowercased on the way.
            await Context().CreateDnsEntryAsync(Subdomain.Create("Acme"));

            Assert.Equal(LoadBalancer, _zone.Records["acme.dorlavex.example."]);
            Assert.Equal(DnsRecordStatus.Set, await Context().GetDnsRecordStatusForOrganisation(new Organisation { Subdomain = "acme" }));
        }

        [Fact]
        public async Task An_existing_record_is_never_overwritten_and_a_missing_one_cannot_be_deleted()
        {
            // A record already exists and points somewhere other than the load balancer.
            _zone.Records["acme.dorlavex.example."] = "elsewhere.example.org";

            // Creating over that record throws DnsException and leaves the old target in place;
            // the record is then reported as existing elsewhere. Deleting "other", which has no
            // record, also throws.
            await Assert.ThrowsAsync<DnsException>(() => Context().CreateDnsEntryAsync(Subdomain.Create("acme")));
            Assert.Equal("elsewhere.example.org", _zone.Records["acme.dorlavex.example."]);
            Assert.True(await Context().CheckDnsEntryExistsElsewhereAsync(Subdomain.Create("acme")));
            await Assert.ThrowsAsync<DnsException>(() => Context().DeleteDnsEntryAsync(Subdomain.Create("other")));
        }

        [Fact]
        public async Task Renaming_a_subdomain_moves_the_record()
        {
            _zone.Records["old.dorlavex.example."] = LoadBalancer;

            await Context().UpdateDnsEntryAsync(Subdomain.Create("old"), Subdomain.Create("new"));

            Assert.False(_zone.Records.ContainsKey("old.dorlavex.example."));
            Assert.Equal(LoadBalancer, _zone.Records["new.dorlavex.example."]);
        }

        /// <summary>
        /// No record gives Unset, a record pointing elsewhere gives Incorrect, and an unreachable
        /// zone gives Unchecked even when the stored record is right.
        /// </summary>
        [Theory]
        [InlineData(null, false, DnsRecordStatus.Unset)]
        [InlineData("elsewhere.example.org", false, DnsRecordStatus.Incorrect)]
        [InlineData(LoadBalancer, true, DnsRecordStatus.Unchecked)]
        public async Task Record_status_reports_missing_wrong_and_unreachable_records(string target, bool unreachable, DnsRecordStatus expected)
        {
            if (target != null)
            {
                _zone.Records["acme.dorlavex.example."] = target;
            }
            _zone.Unreachable = unreachable;

            Assert.Equal(expected, await Context().GetDnsRecordStatusForOrganisation(new Organisation { Subdomain = "acme" }));
        }
    }
}
