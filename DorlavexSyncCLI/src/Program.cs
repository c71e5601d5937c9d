/*
 * Runs one sync from the command line: checks the arguments, loads the data source from the .sync
 * XML file, stamps it with the chosen run mode, builds a DataSourceSyncer wired for real-time or
 * batch work, echoes its progress and errors to the console, and blocks until it ends. The exit
 * code is 2 for bad usage and 1 for an unreadable file or an unfinished sync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.Logger;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.Client.SyncApi;
using RunModes = Dorlavex.Constants.Sync.Constants.RunModes;

namespace DorlavexSyncCLI
{
    /// <summary>
    /// DorlavexSyncCLI.exe file.sync [Batch|RealTime|SelectedOnly]: syncs the source the .sync file
    /// describes; the exit code is 0 when the sync completed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The mode defaults to Batch when only the file is given, and args[1] is only read
            // when it exists; "file.sync Weekly" fails the check below.
            var runMode = args.Length > 1 ? args[1] : RunModes.BATCH;
            if (args.Length < 1 || args.Length > 2 || !new[] { RunModes.BATCH, RunModes.REAL_TIME, RunModes.SELECTED_ONLY }.Contains(runMode))
            {
                Console.Error.WriteLine($"Usage: DorlavexSyncCLI file.sync [{RunModes.BATCH}|{RunModes.REAL_TIME}|{RunModes.SELECTED_ONLY}]");
                return 2;
            }

            var dataSource = new DataSourceFileIO().LoadFromXmlFile(args[0]);
            if (dataSource == null)
            {
                Console.Error.WriteLine($"Unable to read the sync file '{args[0]}'.");
                return 1;
            }
            // Overrides whatever mode the file holds, so the command line decides.
            dataSource.RunMode = runMode;

            var isRealTime = runMode == RunModes.REAL_TIME;
            // Only RealTime gets real-time logging; SelectedOnly logs as Batch.
            var logger = SyncLoggingConfiguration.CreateFromDataSource(dataSource).GetLogger(isRealTime ? RunMode.RealTime : RunMode.Batch, false);
            var syncApiClientFactory = new SyncApiClientFactory();
            // RealTime gets RealTimeSourceSyncerFactory, while Batch and SelectedOnly share
            // SourceSyncerFactory.
            var syncer = new DataSourceSyncer(
                dataSource,
                logger,
                new DataSourceParametersProvider(dataSource),
                TaskScheduler.Default,
                new EntryAssemblyClientInfoProvider(),
                new ServiceSourceConfig(dataSource.Name, dataSource.ServicePassword, dataSource.ServiceUrl, dataSource.ServiceUsername),
                isRealTime ? new RealTimeSourceSyncerFactory(syncApiClientFactory) : new SourceSyncerFactory(syncApiClientFactory));
            // The handlers are attached before StartAsync, so messages raised early in the run are
            // not lost.
            syncer.CurrentActionChanged += (sender, e) => Console.WriteLine(e.Value);
            syncer.ExceptionOccurred += (sender, e) => Console.Error.WriteLine(e.Value.Message);

            // Blocks on the async run; any status other than Completed gives exit code 1.
            return syncer.StartAsync().GetAwaiter().GetResult() == SourceSyncerStatus.Completed ? 0 : 1;
        }
    }
}
