/*
 * Checks that a built database exists, is online and can actually be opened, and reports an
 * unavailable message otherwise. To test the open, it temporarily switches the shared master
 * connection to the built database and then back.
 */
using System;
using System.Collections.Generic;
using NLog;
using Shared.Sql.Connection;
using Shared.Validation;

namespace Dorlavex.Master.BFP.Validation
{
    internal class BuiltDatabaseExistsAndAvailableValidation : IValidation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public BuiltDatabaseExistsAndAvailableValidation(IWrappedDBConnection masterConnection, string builtDatabaseName)
        {
            MasterConnection = masterConnection;
            BuiltDatabaseName = builtDatabaseName;
        }

        private string BuiltDatabaseName { get; }

        private IWrappedDBConnection MasterConnection { get; }

        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // As an iterator, none of these checks runs until the returned sequence is enumerated.
            if (!MasterConnection.DatabaseExistsAndIsOnline(BuiltDatabaseName))
            {
                yield return new Message(null, "DATABASE_HAS_NOT_BEEN_BUILT_OR_IS_UNAVAILABLE");
                yield break;
            }

            var currentDatabase = MasterConnection.DatabaseName;
            var connectionSuccessful = false;

            try
            {
                MasterConnection.ChangeDatabaseAndOpen(BuiltDatabaseName);
                connectionSuccessful = true;
            }
            catch (Exception e)
            {
                // Open failures are logged as warnings and turned into a message instead of being
                // thrown.
                Logger.Warn(e);
            }

            // Switching back runs whether or not the open succeeded, so the connection ends on its
            // original database; an exception from this call is not caught.
            MasterConnection.ChangeDatabaseAndOpen(currentDatabase);

            if (!connectionSuccessful)
            {
                yield return new Message(null, "DATABASE_HAS_NOT_BEEN_BUILT_OR_IS_UNAVAILABLE");
            }
        }
    }
}
