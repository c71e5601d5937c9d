using System;

namespace Shared.Transactions
{
    /// <summary>
    /// Work that is made permanent by Commit. Disposing without Commit discards it.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        void Commit();
    }
}
