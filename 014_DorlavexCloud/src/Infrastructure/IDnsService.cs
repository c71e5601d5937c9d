using System.Threading.Tasks;
using CSharpFunctionalExtensions;

namespace Dorlavex.Cloud.Infrastructure
{
    /// <summary>
    /// Reads and changes the DNS alias records of organisation subdomains.
    /// </summary>
    public interface IDnsService
    {
        Task CreateEntry(DnsEntry dnsEntry);

        Task DeleteEntry(DnsEntry dnsEntry);

        Task UpdateEntry(DnsEntry oldDnsEntry, DnsEntry newDnsEntry);

        Task<Maybe<DnsEntry>> GetEntryByName(RecordName recordName);
    }
}
