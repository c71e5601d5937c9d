/*
 * Keeps one SQL connection and transaction per instance, shared by every call made through it,
 * with a depth counter tracking how deeply sessions are nested. The outermost begin opens the
 * connection and transaction, while deeper begins add save points named by the depth. Commit or
 * rollback at depth 1 ends the transaction and closes the connection. The query and execute
 * methods pass the current transaction, so they must run between a begin and its matching commit
 * or rollback, normally through InvokeInSessionAsync.
 */
using Dapper;
using NLog;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data
{
    /// <summary>
    /// Controls the lifecycle of a database session - the calling code is responsible for calling the dispose method to
    /// close the connection to the database. This class is intended to be added as an binded object in Autofac and
    /// automatically populated with a valid connection string.
    /// 
    /// Nested calls within a session are supported (using a top-level ID for the transaction and save points on 
    /// subsequent calls).
    /// 
    /// Any exception in a session will rollback the transaction and allow the exception to be passed up the call stack.
    /// </summary>
    internal class UnitOfWork : ISqlUnitOfWork
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IConnectionStringProvider _connectionStringProvider;
        private SqlConnection Connection { get; set; }

        /// <summary>
        /// Zero means there is no open connection or transaction.
        /// </summary>
        private int SessionDepth { get; set; }
        private SqlTransaction Transaction { get; set; }

        public UnitOfWork(IConnectionStringProvider connectionStringProvider)
        {
            _connectionStringProvider = connectionStringProvider;
        }

        public async Task BeginAsync()
        {
            if (SessionDepth == 0)
            {
                Connection = new SqlConnection(_connectionStringProvider.GetConnectionString());
                await Connection.OpenAsync();
                Transaction = Connection.BeginTransaction();
            }
            else
            {
                // The save point is named by the depth before the increment: a begin at depth 1
                // saves "1", and a begin at depth 2 saves "2".
                Transaction.Save($"{SessionDepth}");
            }

            SessionDepth = SessionDepth + 1;
        }

        public void Commit()
        {
            if (Transaction == null)
            {
                throw new UnitOfWorkException("Cannot call Commit before calling BeginAsync.");
            }
            // Inner commits only decrement the depth, and their work stays pending until the
            // outermost commit.
            if (SessionDepth == 1)
            {
                Transaction.Commit();
                Reset();
            }
            // This also runs after the outermost commit, returning the depth to 0.
            SessionDepth--;
        }

        public void Dispose()
        {
            Reset();
        }

        public Task ExecuteAsync(string sql, object param = null)
        {
            // Connection is null outside a session, so every query and execute method needs an
            // open session.
            return Connection.ExecuteAsync(sql, param, Transaction);
        }

        public Task<T> ExecuteScalarAsync<T>(string sql, object param = null)
        {
            return Connection.ExecuteScalarAsync<T>(sql, param, Transaction);
        }

        public async Task InvokeInSessionAsync(Func<Task> function)
        {
            await BeginAsync();
            try
            {
                await function.Invoke();
                Commit();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Only this level is undone: the outermost level rolls back everything, and a
                // nested level returns to its own save point before the exception propagates.
                Rollback();
                throw;
            }
        }

        public async Task<T> InvokeInSessionAsync<T>(Func<Task<T>> function)
        {
            await BeginAsync();
            try
            {
                var result = await function.Invoke();
                Commit();
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Rollback();
                throw;
            }
        }

        public Task<IEnumerable<object>> QueryAsync(string sql, object param = null)
        {
            return Connection.QueryAsync(sql, param, Transaction);
        }

        public Task<IEnumerable<T>> QueryAsync<T>(string sql, object param = null)
        {
            return Connection.QueryAsync<T>(sql, param, Transaction);
        }

        public Task<T> QueryFirstOrDefaultAsync<T>(string sql, object param = null)
        {
            return Connection.QueryFirstOrDefaultAsync<T>(sql, param, Transaction);
        }

        public Task<T> QuerySingleAsync<T>(string sql, object param = null)
        {
            return Connection.QuerySingleAsync<T>(sql, param, Transaction);
        }

        public void Rollback()
        {
            if (Transaction == null)
            {
                throw new UnitOfWorkException("Cannot call Rollback before calling BeginAsync.");
            }
            if (SessionDepth == 1)
            {
                Transaction.Rollback();
                Reset();
            }
            else
            {
                // This level's save point was made when the depth was one lower. For example, at
                // depth 3 this rolls back to "2", which the third BeginAsync created.
                Transaction.Rollback($"{SessionDepth - 1}");
            }
            SessionDepth--;
        }

        private void Reset()
        {
            // Reset leaves SessionDepth unchanged; Commit and Rollback decrement it afterwards.
            Transaction?.Dispose();
            Connection?.Close();
            Connection?.Dispose();
            Transaction = null;
            Connection = null;
        }
    }
}
