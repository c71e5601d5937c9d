/*
 * Builds one SourceDatabaseService for each requested database ID and gives every instance the
 * same name provider and connection factory it was constructed with, so callers pick the database
 * at call time.
 */
using Dorlavex.Master.Connections;

namespace Dorlavex.Rebates.CoreServices
{
    internal class SourceDatabaseServiceFactory : ISourceDatabaseServiceFactory
    {
        public SourceDatabaseServiceFactory(IDatabaseNameProvider databaseNameProvider, IAnyDbConnectionFactory connectionFactory)
        {
            DatabaseNameProvider = databaseNameProvider;
            ConnectionFactory = connectionFactory;
        }

        private IAnyDbConnectionFactory ConnectionFactory { get; }
        private IDatabaseNameProvider DatabaseNameProvider { get; }

        public ISourceDatabaseService Create(int databaseID)
        {
            return new SourceDatabaseService(databaseID, DatabaseNameProvider, ConnectionFactory);
        }
    }
}
