using System;
using System.Reflection;
using Dorlavex.Database.Options;
using Dorlavex.Master.BuiltDatabase;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// A real-time update that has nothing to write leaves no transaction open on the built database's connection,
    /// so the next item caught up on the same database (RealTimeDataIngestor.CatchUpDatabase) can start its own.
    /// </summary>
    public class RealTimeDatabaseUpdateTests
    {
        [Fact]
        public void An_item_already_up_to_date_lets_the_next_item_start_its_transaction()
        {
            // The connection refuses a second transaction while one is open, as WrappedSqlConnection does.
            var open = false;
            var connection = AutoFake.Of<IWrappedDBConnection>()
                .On("StartNewTransaction", _ => { if (open) throw new InvalidOperationException("A transaction is already in progress on this connection."); open = true; return null; })
                .On("DisposeTransaction", _ => { open = false; return null; })
                .On("CommitTransaction", _ => { open = false; return null; });
            var stored = AutoFake.Of<IDatabaseOptionFacade<int?>>().On("GetValue", _ => (int?)42).As<IDatabaseOptionFacade<int?>>();
            var database = AutoFake.Of<IBuiltDatabase>()
                .On("get_DedicatedDBConnection", _ => connection.Object)
                .On("LatestRealTimeSequence", _ => stored).As<IBuiltDatabase>();
            var type = typeof(IBuiltDatabase).Assembly.GetType("Dorlavex.Master.RealTime.RealTimeDatabaseUpdate", true);
            void Execute(int itemID) => type.GetMethod("Execute").Invoke(
                Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { itemID, 42, null, database, null }, null), null);

            Execute(7);
            Execute(8);

            Assert.False(open);
        }
    }
}
