namespace Shared.Transactions
{
    /// <summary>
    /// An exclusive, named lock held inside a transaction. Complete commits the transaction and so
    /// releases the lock; disposing without Complete rolls back, which also releases it.
    /// </summary>
    public interface ISynchronisation : IUnitOfWork
    {
        void Complete();
    }
}
