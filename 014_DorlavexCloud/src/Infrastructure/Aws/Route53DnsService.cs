/*
 * Creates, deletes, replaces and reads A alias records in one Route 53 hosted zone taken from
 * ExternalConfiguration. Each change is sent as a single ChangeResourceRecordSets batch built from
 * a DnsEntry by GetRecordSetFromEntry. An audit entry is then written for the tenant named by the
 * record's first label. On failure the audit entry records the error message and the exception is
 * rethrown. Lookups return Maybe.None instead of throwing when no matching alias record exists.
 */
using Amazon.Route53;
using Amazon.Route53.Model;
using CSharpFunctionalExtensions;
using Dorlavex.Cloud.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Cloud.Infrastructure.Aws
{
    public class Route53DnsService : IDnsService
    {
        public Route53DnsService(IAmazonRoute53 client, ExternalConfiguration configuration, ILogContext logContext)
        {
            Client = client;
            Configuration = configuration;
            LogContext = logContext;
        }

        private IAmazonRoute53 Client { get; }
        private ILogContext LogContext { get; }
        private ExternalConfiguration Configuration { get; }

        private string HostedZoneId => Configuration.HostedZoneId;

        public async Task CreateEntry(DnsEntry dnsEntry)
        {
            try
            {
                var request = new ChangeResourceRecordSetsRequest(HostedZoneId, new ChangeBatch(new List<Change>()
                {
                    new Change(ChangeAction.CREATE, GetRecordSetFromEntry(dnsEntry))
                }));

                await Client.ChangeResourceRecordSetsAsync(request);

                WriteAuditLog(dnsEntry, $"Successfully created the DNS entry '{dnsEntry.Name}'.");
            }
            catch(Exception ex)
            {
                // The audit entry is written before the rethrow, so failed attempts are logged as
                // well as successful ones; a bare throw keeps the original stack trace.
                WriteAuditLog(dnsEntry, $"Failed to create the DNS entry '{dnsEntry.Name}': {ex.Message}");
                throw;
            }
        }

        public async Task DeleteEntry(DnsEntry dnsEntry)
        {
            try
            {
                // Route 53 deletes a record only when its name, type and alias target all match
                // the stored record, so a DnsEntry with a different Value fails with an error.
                var request = new ChangeResourceRecordSetsRequest(HostedZoneId, new ChangeBatch(new List<Change>()
                {
                    new Change(ChangeAction.DELETE, GetRecordSetFromEntry(dnsEntry))
                }));

                await Client.ChangeResourceRecordSetsAsync(request);

                WriteAuditLog(dnsEntry, $"Successfully deleted the DNS entry '{dnsEntry.Name}'.");
            }
            catch (Exception ex)
            {
                WriteAuditLog(dnsEntry, $"Failed to delete the DNS entry '{dnsEntry.Name}': {ex.Message}");
                throw;
            }
        }

        public async Task UpdateEntry(DnsEntry oldDnsEntry, DnsEntry newDnsEntry)
        {
            try
            {
                // Delete and create go in one change batch, which Route 53 applies all or nothing,
                // so a failed create leaves the old record in place.
                var request = new ChangeResourceRecordSetsRequest(HostedZoneId, new ChangeBatch(new List<Change>()
                {
                    new Change(ChangeAction.DELETE, GetRecordSetFromEntry(oldDnsEntry)),
                    new Change(ChangeAction.CREATE, GetRecordSetFromEntry(newDnsEntry))
                }));

                await Client.ChangeResourceRecordSetsAsync(request);

                // The audit entry goes to the tenant of the new name, so when the rename changes
                // the first label, the old tenant gets no entry.
                WriteAuditLog(newDnsEntry, $"Successfully changed the DNS entry from '{oldDnsEntry.Name}' to '{newDnsEntry.Name}'.");
            }
            catch (Exception ex)
            {
                WriteAuditLog(newDnsEntry, $"Failed to change the DNS entry from '{oldDnsEntry.Name}' to '{newDnsEntry.Name}': {ex.Message}");
                throw;
            }
        }

        public async Task<Maybe<DnsEntry>> GetEntryByName(RecordName recordName)
        {
            // Listing starts at this name and type A and returns one record. When no record has
            // that exact name, Route 53 returns the next record in its order, so the result is
            // checked below.
            var request = new ListResourceRecordSetsRequest(HostedZoneId)
            {
                StartRecordType = RRType.A,
                MaxItems = "1",
                StartRecordName = recordName
            };

            var response = await Client.ListResourceRecordSetsAsync(request);

            // The URL may have been entered with upper/lowercase and we should not rely on the database to perform case insensitive checks.
            // As such we want to search the domain and retrieve the name and target ourselves.
            if (!response.ResourceRecordSets.Any())
            {
                return Maybe<DnsEntry>.None;
            }

            var dnsEntry = response.ResourceRecordSets.First();

            var dnsRecordName = RecordName.Create(dnsEntry.Name);
            // A different name means no record with the requested name exists.
            if (dnsRecordName != recordName)
            {
                return Maybe<DnsEntry>.None;
            }

            // Only alias records count, so a plain A record with values yields None.
            if (dnsEntry.AliasTarget == null)
            {
                return Maybe<DnsEntry>.None;
            }

            var target = dnsEntry.AliasTarget.DNSName;

            return target != null
                ? Maybe<DnsEntry>.From(new DnsEntry(dnsRecordName, target))
                : Maybe<DnsEntry>.None;
        }

        private ResourceRecordSet GetRecordSetFromEntry(DnsEntry dnsEntry)
        {
            // The alias target uses the same hosted zone ID, so Value must name a target in that
            // zone. The same helper builds sets for both CREATE and DELETE, so a created record
            // can later be matched exactly. Target health evaluation is off.
            return new ResourceRecordSet()
            {
                Name = dnsEntry.Name,
                Type = RRType.A,
                AliasTarget = new AliasTarget(HostedZoneId, dnsEntry.Value)
                {
                    EvaluateTargetHealth = false
                }
            };
        }

        private void WriteAuditLog(DnsEntry dnsEntry, string message)
        {
            // The tenant is the first dot-separated label of the name: 'tenant1.example.com' gives
            // 'tenant1'.
            var tenant = dnsEntry.Name.ToString()
                                      .Split('.')
                                      .FirstOrDefault();

            LogContext.WriteAuditLog(message, "ORGANISATION", tenant);
        }
    }
}
