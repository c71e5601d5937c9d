using System.Transactions;

namespace Shared.Transactions
{
    public static class TransactionUtilities
    {
        /// <summary>
        /// A scope that joins an ambient transaction or starts one at READ COMMITTED (a plain
        /// TransactionScope would be SERIALIZABLE) with the machine's default timeout. Complete
        /// commits; disposing without Complete rolls back.
        /// </summary>
        public static TransactionScope WithDefaultTransactionScope()
        {
            var options = new TransactionOptions
            {
                IsolationLevel = IsolationLevel.ReadCommitted,
                Timeout = TransactionManager.DefaultTimeout
            };

            return new TransactionScope(TransactionScopeOption.Required, options);
        }
    }
}
