/*
 * Extends the unit-of-work contract with the ability to roll back.
 */
using Shared.Transactions;

namespace Shared.EF.Entities.DbContextWrappers
{
    public interface IDbContextTransactionWrapper : IUnitOfWork
    {
        void Rollback();
    }
}
