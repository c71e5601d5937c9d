/*
 * Contract for reading the active transaction or starting a new one.
 */
namespace Shared.EF.Entities.DbContextWrappers
{
    public interface IDbContextConnectionWrapper
    {
        IDbContextTransactionWrapper CurrentTransaction { get; }
        IDbContextTransactionWrapper BeginTransaction();
    }
}
