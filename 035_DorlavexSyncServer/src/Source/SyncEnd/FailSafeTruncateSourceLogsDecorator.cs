/*
 * Runs the wrapped SyncEnd handler and then prunes the source's old sync history. Pruning removes
 * SourceLog rows that are both older than one month and outside the ten most recent logs, plus
 * their ItemLog rows. The inner handler runs outside the try, so its failures propagate and
 * pruning is skipped. Only pruning failures are caught, logged to NLog and the application error
 * log, and swallowed. The cleanup is a single T-SQL script sent over the shared connection with a
 * 60-second timeout.
 */
using System;
using System.Data.SqlClient;
using Shared.CQS;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.Server.Source.SyncEnd
{
    public class FailSafeTruncateSourceLogsDecorator : ICommandHandler<SyncEndCommand>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public FailSafeTruncateSourceLogsDecorator(ICommandHandler<SyncEndCommand> decoratee, ISyncSqlConnectionCache syncSqlConnectionCache,
            IApplicationErrorLogger applicationErrorLogger)
        {
            Decoratee = decoratee;
            SyncSqlConnectionCache = syncSqlConnectionCache;
            ApplicationErrorLogger = applicationErrorLogger;
        }

        private ICommandHandler<SyncEndCommand> Decoratee { get; }

        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

        private IApplicationErrorLogger ApplicationErrorLogger { get; }

        public void Handle(SyncEndCommand command)
        {
            this.Decoratee.Handle(command);

            try
            {
                this.TruncateSourceAndItemLog(command.SourceID);
            }
            catch(Exception exception)
            {
                Logger.Warn(exception);
                this.ApplicationErrorLogger.LogException(exception, "EXCEPTION");
            }
        }

        private void TruncateSourceAndItemLog(int sourceID)
        {
            // Interpolated into the TOP clause of the script below.
            var numberOfSourceLogsToKeep = 10; // keep the last 10 sync records for this source

            // Cutoff is the earlier of one month ago (UTC) and the tenth newest StartDate.
            // Example: if the tenth newest log began three weeks ago, logs older than a month go;
            // if it began six weeks ago, logs before it go. With fewer than ten logs, the oldest
            // sets the cutoff and nothing is deleted. With none, the cutoff is null, the
            // comparison is never true, and nothing is deleted. ItemLog rows are deleted before
            // their SourceLog rows, limited to items of this source.
            var sql = $@"
                declare @oneMonthAgo datetime,
                    @oldestDate datetime,
                    @nthSourceLogAgo datetime,
                    @sourceId int;
                declare @toDelete table ( [SourceLogID] int );

                set @oneMonthAgo = dateadd(MM, -1, GETUTCDATE());
                set @sourceId = {sourceID};

                /* The following could be used for testing */
                /* SET @oneMonthAgo = dateadd(MI, -5, GETUTCDATE()); */
                /* SET @sourceId = 3; */

                /* get the date from the nth oldest source log */
                with CTE as (
                    select top {numberOfSourceLogsToKeep} row_number() over(
                            order by [StartDate] desc
                        ) as [RN],
                        *
                    from [sync].[SourceLog]
                    where [SourceID] = @sourceId
                    order by [StartDate] desc
                )
                select @nthSourceLogAgo = (
                    select [StartDate]
                    from CTE
                    where [RN] = (
                            select MAX([RN])
                            from [CTE]
                        )
                );

                /* pick the oldest date to use */
                select @oldestDate = (
                    case
                        when (@oneMonthAgo < @nthSourceLogAgo) then @oneMonthAgo
                        else (@nthSourceLogAgo)
                    end
                );

                /* insert the SourceLogIDs of SourceLogs that should be deleted into the table variable */
                insert into @toDelete ([SourceLogID])
                select [ID]
                from [sync].[SourceLog]
                where [SourceID] = @sourceId
                    and [StartDate] < @oldestDate;

                delete from [sync].[ItemLog]
                where [SourceLogID] in (
                        select [SourceLogID]
                        from @toDelete
                    )
                    and [ItemID] in (
                        select [ID]
                        from [sync].[Item]
                        where [SourceID] = @sourceId
                    );

                delete from [sync].[SourceLog]
                where [ID] in (
                        select [SourceLogID]
                        from @toDelete
                    );
                ";

            // A timeout or SQL error here is caught by the handler in Handle.
            this.SyncSqlConnectionCache.WrappedSqlConnection.ExecuteScript(sql, TimeSpan.FromSeconds(60));
        }

    }
}
