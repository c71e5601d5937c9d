using System.Data.SqlClient;
using Shared.Sql.Connection;

namespace Shared.Transactions
{
    /// <summary>
    /// A <see cref="Synchronisation"/> on a connection of its own, taken from the bound factory, so
    /// the lock does not depend on any DbContext. Disposing closes that connection.
    /// </summary>
    public class IndependentSynchronisation : Synchronisation
    {
        public IndependentSynchronisation(IBoundSqlConnectionFactory boundSqlConnectionFactory, string resourceName)
            : base(resourceName)
        {
            BoundSqlConnectionFactory = boundSqlConnectionFactory;
        }

        private IBoundSqlConnectionFactory BoundSqlConnectionFactory { get; }
        private IWrappedSqlConnection Connection { get; set; }
        private SqlTransaction Transaction { get; set; }

        public override void Complete()
        {
            Transaction?.Commit();
        }

        public override void Dispose()
        {
            // Disposing an uncommitted transaction rolls it back, which frees the lock.
            Transaction?.Dispose();
            Transaction = null;
            Connection?.Dispose();
            Connection = null;
        }

        protected override void BeginTransaction()
        {
            if (Transaction != null)
                throw new System.InvalidOperationException("A transaction is already in progress");

            Connection = BoundSqlConnectionFactory.CreateSqlConnection();
            Connection.Open();
            Transaction = Connection.GetUnderlyingConnection().BeginTransaction();
        }

        protected override void InvokeGetAppLock(SqlParameter resourceName, SqlParameter returnCode, SqlParameter timeout)
        {
            using (var command = new SqlCommand("exec @ReturnCode = sp_getapplock @Resource = @ResourceName, @LockMode = 'Exclusive', @LockOwner = 'Transaction', @LockTimeout = @Timeout", Transaction.Connection, Transaction))
            {
                command.Parameters.Add(resourceName);
                command.Parameters.Add(returnCode);
                command.Parameters.Add(timeout);
                // The lock wait may be long, so the command itself never times out first.
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
            }
        }
    }
}
