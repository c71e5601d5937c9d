/*
 * Picks a SQL server and a partition number for item or source processing. The server comes from
 * the cloud SQL API for the subdomain; the partition comes from a round-robin sequence kept per
 * server and per kind of work. The sequences sit in static dictionaries, so every instance in the
 * process shares them, and each is created on the first request for its server with the
 * concurrency limit configured at that moment. Later configuration changes do not resize a
 * sequence that already exists. Items and sources have separate sequences, so each cycles through
 * its own limit.
 */
using System;
using System.Collections.Concurrent;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Processing.Configuration;
using Dorlavex.Sync.Processing.Util;

namespace Dorlavex.Sync.Processing.Partitioning
{
    class RoundRobinPerServerPartitionStrategy : IConcurrentPartitionStrategy
    {
        public RoundRobinPerServerPartitionStrategy(
            IServerPartitionConfiguration configuration,
            ICloudSqlServerAPI cloudSqlServerAPI,
            Random random
        )
        {
            Configuration = configuration;
            CloudSqlServerAPI = cloudSqlServerAPI;
            Random = random;
        }

        private Random Random { get; }
        private IServerPartitionConfiguration Configuration { get; }
        private ICloudSqlServerAPI CloudSqlServerAPI { get; }

        /// <summary>
        /// Keyed by server name; static, so state lasts for the life of the process and is shared
        /// by every instance.
        /// </summary>
        private static ConcurrentDictionary<string, RoundRobinPartitionSequence> PartitionSequenceByServerForItem { get; } =
            new ConcurrentDictionary<string, RoundRobinPartitionSequence>();
        private static ConcurrentDictionary<string, RoundRobinPartitionSequence> PartitionSequenceByServerForSource { get; } =
            new ConcurrentDictionary<string, RoundRobinPartitionSequence>();

        public ServerPartition GetServerItemPartition(Maybe<Identity.Subdomain> subdomain)
        {
            var server = CloudSqlServerAPI.GetSqlServer(subdomain);

            var partition = PartitionSequenceByServerForItem
                .GetOrAdd(server, s => RoundRobinPartitionSequence.Create(Configuration.DefaultItemProcessingServerConcurrencyLimit, Random))
                .GetNext();

            return GetServerPartition(server, partition);
        }

        public ServerPartition GetServerSourcePartition(Maybe<Identity.Subdomain> subdomain)
        {
            var server = CloudSqlServerAPI.GetSqlServer(subdomain);

            var partition = PartitionSequenceByServerForSource
                .GetOrAdd(server, s => RoundRobinPartitionSequence.Create(Configuration.DefaultSourceProcessingServerConcurrencyLimit, Random))
                .GetNext();

            return GetServerPartition(server, partition);
        }

        private ServerPartition GetServerPartition(string server, long partition)
        {
            return new ServerPartition
            {
                Server = server,
                Partition = partition
            };
        }
    }

    /// <summary>
    /// Pairs a server name with a partition number.
    /// </summary>
    public class ServerPartition
    {
        public string Server { get; set; }
        public long Partition { get; set; }

        public override string ToString()
        {
            // Server "sqlA" with partition 3 gives "sqlA-3".
            return $"{Server}-{Partition}";
        }
    }
}
