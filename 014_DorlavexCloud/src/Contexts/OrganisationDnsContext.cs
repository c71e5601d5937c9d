/*
 * Keeps the DNS record for an organisation's subdomain pointed at the load balancer. Each
 * operation gets a fresh DNS service from the factory and derives the record name from the host of
 * UrlTemplate formatted with the subdomain. It then looks the entry up by name and branches on two
 * things: whether the entry exists, and whether its value equals LoadBalancerDomain. Create and
 * delete throw DnsException on conflicts. The status and existence checks turn any exception into
 * a fallback value.
 */
using System;
using System.Threading.Tasks;

using CSharpFunctionalExtensions;

using Dorlavex.Cloud.Infrastructure;
using Dorlavex.Cloud.Models;
using Dorlavex.Identity;

namespace Dorlavex.Cloud.Contexts
{
    /// <inheritdoc />
    public class OrganisationDnsContext : IOrganisationDnsContext
    {
        /// <summary>
        /// Initiates an instance of OrganisationDnsContext.
        /// </summary>
        public OrganisationDnsContext(IDnsServiceFactory dnsServiceFactory, string loadBalancerDomain, string urlTemplate)
        {
            DnsServiceFactory = dnsServiceFactory;
            // LoadBalancerDomain is the value every created entry points at, and the test for
            // whether an existing entry belongs to this context.
            LoadBalancerDomain = loadBalancerDomain;
            UrlTemplate = urlTemplate;
        }

        /// <summary>
        /// Gets the IDnsServiceFactory.
        /// </summary>
        private IDnsServiceFactory DnsServiceFactory { get; }

        /// <summary>
        /// Gets the load balancer domain.
        /// </summary>
        private string LoadBalancerDomain { get; }

        /// <summary>
        /// Gets the url template.
        /// </summary>
        private string UrlTemplate { get; }

        /// <inheritdoc />
        public async Task CreateDnsEntryAsync(Subdomain subdomain)
        {
            var service = await DnsServiceFactory.CreateAsync();
            var recordName = GetDnsRecordName(subdomain);

            var record = await service.GetEntryByName(recordName);
            // Execute runs only when the lookup found an entry, so an existing record aborts the
            // method before anything is created.
            await record.Execute(_ => throw new DnsException(subdomain, recordName, "Cannot create DNS record that already exists."));

            // Reached only when no entry exists; the record name is recomputed from the same
            // subdomain and so matches recordName.
            await record.ExecuteNoValue(async () => await service.CreateEntry(new DnsEntry(GetDnsRecordName(subdomain), LoadBalancerDomain)));
        }

        /// <inheritdoc />
        public async Task DeleteDnsEntryAsync(Subdomain subdomain)
        {
            var service = await DnsServiceFactory.CreateAsync();
            var recordName = GetDnsRecordName(subdomain);

            var record = await service.GetEntryByName(recordName);
            // An entry that points somewhere other than the load balancer is left untouched, and
            // no error is raised for it.
            await record.Execute(async dnsEntry =>
            {
                if (dnsEntry.Value == LoadBalancerDomain)
                {
                    await service.DeleteEntry(dnsEntry);
                }
            });
            // Only a missing entry throws; a found entry, deleted or not, skips this.
            await record.ExecuteNoValue(() => throw new DnsException(subdomain, recordName, "Cannot delete DNS record that doesn't exist."));
        }

        /// <inheritdoc />
        public async Task UpdateDnsEntryAsync(Subdomain oldSubdomain, Subdomain newSubdomain)
        {
            var service = await DnsServiceFactory.CreateAsync();

            var newRecordName = GetDnsRecordName(newSubdomain);

            var newEntry = new DnsEntry(newRecordName, LoadBalancerDomain);

            var oldRecordName = GetDnsRecordName(oldSubdomain);

            var maybeOldEntry = await service.GetEntryByName(oldRecordName);

            // Three cases follow, and none of them overwrites an existing entry under the new
            // name. An old entry pointing at the load balancer is moved to the new name, or simply
            // deleted if the new name is already taken. An old entry pointing elsewhere is kept,
            // and a new entry is created only if the name is free.
            await maybeOldEntry.Execute(async oldEntry =>
            {
                // The new name is looked up only after the old entry is found, so each branch sees
                // its current state.
                var maybeNewEntry = await service.GetEntryByName(newRecordName);
                if (oldEntry.Value == LoadBalancerDomain)
                {
                    await maybeNewEntry.Execute(async _ => await service.DeleteEntry(oldEntry));
                    await maybeNewEntry.ExecuteNoValue(async () => await service.UpdateEntry(oldEntry, newEntry));
                }
                else
                {
                    await maybeNewEntry.ExecuteNoValue(async () => await service.CreateEntry(newEntry));
                }
            });

            // With no old entry, the new one is created unless its name already exists.
            await maybeOldEntry.ExecuteNoValue(async () =>
            {
                var maybeNewEntry = await service.GetEntryByName(newRecordName);
                await maybeNewEntry.ExecuteNoValue(async () => await service.CreateEntry(newEntry));
            });
        }

        /// <summary>
        /// Gets the DnsRecordName for the given subdomain.
        /// </summary>
        /// <param name="subdomain">Subdomain for which to get the record name.</param>
        /// <returns>DnsRecordName for the given subdomain.</returns>
        private RecordName GetDnsRecordName(Subdomain subdomain) => RecordName.Create(new Uri(string.Format(UrlTemplate, subdomain)).Host);

        /// <inheritdoc />
        public async Task<DnsRecordStatus> GetDnsRecordStatusForOrganisation(Organisation organisation)
        {
            try
            {
                var dnsService = await DnsServiceFactory.CreateAsync();
                var entry = await dnsService.GetEntryByName(GetDnsRecordName(Subdomain.Create(organisation.Subdomain)));
                // The HasNoValue check comes first, so GetValueOrThrow cannot throw here. A
                // present entry is Set when it matches LoadBalancerDomain and Incorrect otherwise.
                return entry.HasNoValue ? DnsRecordStatus.Unset : entry.Map(record => record.Value).GetValueOrThrow() == LoadBalancerDomain ? DnsRecordStatus.Set : DnsRecordStatus.Incorrect;
            }
            catch
            {
                // Failures in the factory, the lookup or Subdomain.Create are reported as
                // Unchecked instead of propagating.
                return DnsRecordStatus.Unchecked;
            }
        }

        /// <inheritdoc />
        public async Task<bool> CheckDnsEntryExistsElsewhereAsync(Subdomain subdomain)
        {
            try
            {
                var service = await DnsServiceFactory.CreateAsync();
                var entry = await service.GetEntryByName(GetDnsRecordName(subdomain));
                // True only when an entry exists and points away from the load balancer; a missing
                // entry yields the default, false.
                return entry.Map(record => record.Value != LoadBalancerDomain).GetValueOrDefault();
            }
            catch
            {
                // A lookup failure is treated as no conflicting entry.
                return false;
            }
        }
    }
}
