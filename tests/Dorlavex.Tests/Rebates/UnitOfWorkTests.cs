/*
 * Builds the rebates data components in Autofac with a connection string that points at an address
 * nothing answers, then checks that both ways of running work, a single session and a bulk
 * process, let the SqlException from opening the connection reach the caller.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Autofac;
using CSharpFunctionalExtensions;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Data;
using Dorlavex.Rebates.Domain;
using Dorlavex.Rebates.Domain.Entities;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    public class UnitOfWorkTests
    {
        // Nothing listens on port 1 here, so opening the connection fails.
        private sealed class UnreachableDatabase : IConnectionStringProvider
        {
            public ConnectionString GetConnectionString() => new("Data Source=127.0.0.1,1;Initial Catalog=DorlavexRebates;Integrated Security=True;Connect Timeout=2");
        }

        [Fact]
        public async Task A_session_that_cannot_reach_the_database_throws_the_connection_error()
        {
            var builder = new ContainerBuilder();
            builder.RegisterRebatesDataComponents();
            // Registered after the data components, so under Autofac's rule that the last
            // registration wins, this provider is the one resolved.
            builder.RegisterInstance(new UnreachableDatabase()).As<IConnectionStringProvider>();
            using var container = builder.Build();
            var unitOfWork = container.Resolve<ISqlUnitOfWork>();

            await Assert.ThrowsAsync<SqlException>(() => unitOfWork.InvokeInSessionAsync(() => Task.CompletedTask));
            // One id and a delegate that succeeds, so the expected failure can only come from the
            // connection, not from the work itself.
            await Assert.ThrowsAsync<SqlException>(() => unitOfWork.InvokeBulkProcess(new[] { 1 },
                id => Task.FromResult(UnitResult.Success<IList<Error>>()), (success, errors) => success));
        }
    }
}
