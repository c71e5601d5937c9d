/*
 * Backs IWrappedSqlConnection with a RealProxy, so any member of the interface can be called
 * without a database. Tests hand Connection to the code under test, set Answer for the methods it
 * needs, then assert on Calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Shared.Sql.Connection;

namespace Dorlavex.Tests.Database
{
    /// <summary>
    /// Test stand-in for a SQL Server connection: every call is recorded as (method, SQL, parameters)
    /// and answered by <see cref="Answer"/> from the method name and the call's arguments.
    /// </summary>
    internal class FakeSqlConnection : RealProxy
    {
        public FakeSqlConnection() : base(typeof(IWrappedSqlConnection)) { }

        public IWrappedSqlConnection Connection => (IWrappedSqlConnection)GetTransparentProxy();

        public List<(string Method, string Sql, Dictionary<string, object> Parameters)> Calls { get; } =
            new List<(string, string, Dictionary<string, object>)>();

        public Func<string, object[], object> Answer { get; set; } = (method, args) => null;

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            // The SQL is taken from the first argument when it is a string; otherwise null is
            // recorded.
            var sql = call.Args.FirstOrDefault() as string;
            // All DbParameter arrays among the arguments are flattened, nulls dropped, into one
            // dictionary by name; a repeated name makes ToDictionary throw before the call is
            // recorded.
            var parameters = call.Args.OfType<DbParameter[]>().SelectMany(p => p).Where(p => p != null)
                .ToDictionary(p => p.ParameterName, p => p.Value);
            Calls.Add((call.MethodName, sql, parameters));
            try
            {
                // No out arguments are returned (null, 0), so out parameters stay unset; an
                // exception from Answer reaches the caller as if the connection had thrown it.
                return new ReturnMessage(Answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception exception)
            {
                return new ReturnMessage(exception, call);
            }
        }
    }
}
