using System;
using System.Data;
using System.Data.SqlClient;

namespace Shared.Transactions
{
    /// <summary>
    /// An <see cref="ISynchronisation"/> built on SQL Server's sp_getapplock: Begin opens a
    /// transaction and takes an exclusive lock on the resource name, owned by that transaction.
    /// Commit and Complete both commit, which releases the lock.
    /// </summary>
    public abstract class Synchronisation : ISynchronisation
    {
        /// <summary>
        /// How long Begin waits for the lock before failing.
        /// </summary>
        public static readonly TimeSpan DefaultLockTimeout = TimeSpan.FromMinutes(5);

        protected Synchronisation(string resourceName)
            : this(resourceName, DefaultLockTimeout)
        {
        }

        protected Synchronisation(string resourceName, TimeSpan lockTimeout)
        {
            if (string.IsNullOrWhiteSpace(resourceName))
                throw new ArgumentException("A resource name is required.", nameof(resourceName));

            ResourceName = resourceName;
            LockTimeout = lockTimeout;
        }

        public string ResourceName { get; }
        public TimeSpan LockTimeout { get; }

        /// <summary>
        /// Opens the transaction and acquires the lock. When the lock is not granted the
        /// transaction is disposed (rolled back) and a <see cref="SynchronisationException"/>
        /// carrying sp_getapplock's return code is thrown.
        /// </summary>
        public void Begin()
        {
            BeginTransaction();

            // sp_getapplock takes at most 255 characters of resource name.
            var resourceName = new SqlParameter("@ResourceName", SqlDbType.NVarChar, 255) { Value = ResourceName };
            var returnCode = new SqlParameter("@ReturnCode", SqlDbType.Int) { Direction = ParameterDirection.Output };
            var timeout = new SqlParameter("@Timeout", SqlDbType.Int) { Value = (int)LockTimeout.TotalMilliseconds };

            try
            {
                InvokeGetAppLock(resourceName, returnCode, timeout);
            }
            catch
            {
                Dispose();
                throw;
            }

            // 0: granted at once, 1: granted after waiting. Negative: timeout (-1), cancelled
            // (-2), deadlock victim (-3), parameter or call error (-999).
            var code = returnCode.Value is int value ? value : -999;
            if (code < 0)
            {
                Dispose();
                throw new SynchronisationException(ResourceName, code);
            }
        }

        public void Commit()
        {
            Complete();
        }

        public abstract void Complete();

        public abstract void Dispose();

        protected abstract void BeginTransaction();

        /// <summary>
        /// Runs sp_getapplock for the lock owner 'Transaction' inside the transaction that
        /// BeginTransaction opened, setting returnCode.
        /// </summary>
        protected abstract void InvokeGetAppLock(SqlParameter resourceName, SqlParameter returnCode, SqlParameter timeout);
    }
}
