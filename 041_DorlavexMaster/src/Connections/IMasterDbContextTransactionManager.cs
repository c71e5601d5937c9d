/*
 * Starts a master database context transaction and commits it; the start call is expected to come
 * before the commit.
 */
using Shared.EF.Entities.DbContextWrappers;

namespace Dorlavex.Master.Connections
{
    public interface IMasterDbContextTransactionManager
    {
        IDbContextTransactionWrapper StartMasterDbContextTransaction();
        void CommitMasterDbContextTransaction();

    }
}
