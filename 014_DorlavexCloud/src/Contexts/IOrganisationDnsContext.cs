/*
 * Asynchronous DNS operations for organisation subdomains: create, delete, move an entry from an
 * old to a new subdomain, report an organisation's record status, and check for an entry existing
 * elsewhere.
 */
using System.Threading.Tasks;
using Dorlavex.Cloud.Models;
using Dorlavex.Identity;

namespace Dorlavex.Cloud.Contexts
{
    public interface IOrganisationDnsContext
    {
        Task CreateDnsEntryAsync(Subdomain subdomain);

        Task DeleteDnsEntryAsync(Subdomain subdomain);

        Task UpdateDnsEntryAsync(Subdomain oldSubdomain, Subdomain newSubdomain);

        Task<DnsRecordStatus> GetDnsRecordStatusForOrganisation(Organisation organisation);

        Task<bool> CheckDnsEntryExistsElsewhereAsync(Subdomain subdomain);
    }
}
