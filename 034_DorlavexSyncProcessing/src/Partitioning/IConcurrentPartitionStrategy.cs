/*
 * Picks the server partition for item work or for source work, given a subdomain that may be
 * absent.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;

namespace Dorlavex.Sync.Processing.Partitioning
{
    public interface IConcurrentPartitionStrategy
    {
        ServerPartition GetServerItemPartition(Maybe<Subdomain> subdomain);
        ServerPartition GetServerSourcePartition(Maybe<Subdomain> subdomain);
    }
}
