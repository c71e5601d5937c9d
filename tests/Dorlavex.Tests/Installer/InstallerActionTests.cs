/*
 * Exercises installer actions against a fresh temporary folder per test instance, which Dispose
 * removes if it is still there. The actions create and empty directories and write web.config,
 * whose details are then loaded back. An action reports whether it needs to run through ShouldRun
 * and its outcome through the Success of Run's result. The last tests drive ActionContext, which
 * runs its queue off the calling thread and reports through events, so they wait on a signal set
 * from QueueFinished before checking.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using TelsaTra.Controller;
using TelsaTra.InstallerLib;
using TelsaTra.InstallerLib.Actions;
using Xunit;

namespace Dorlavex.Tests.Installer
{
    public class InstallerActionTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "q001-" + Guid.NewGuid().ToString("N"));

        public InstallerActionTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void CreateDirectoryAction_creates_nested_folder_and_is_skipped_once_it_exists()
        {
            var path = Path.Combine(root, "a", "b");
            var action = new CreateDirectoryAction("Section", "Creating", path);

            // ShouldRun is true before the folder exists and false once Run has created it, which
            // lets a queue skip the action.
            Assert.True(action.ShouldRun());
            Assert.True(action.Run().Success);
            Assert.True(Directory.Exists(path));
            Assert.False(action.ShouldRun());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeleteFilesFromDirectoryAction_empties_folder_and_removes_it_only_when_asked(bool deleteDirectory)
        {
            var target = Path.Combine(root, "app");
            // Files at two depths check that the emptying reaches nested folders.
            Directory.CreateDirectory(Path.Combine(target, "sub", "deeper"));
            File.WriteAllText(Path.Combine(target, "a.txt"), "a");
            File.WriteAllText(Path.Combine(target, "sub", "deeper", "b.txt"), "b");
            var action = new DeleteFilesFromDirectoryAction("Section", "Deleting", target, deleteDirectory);

            Assert.True(action.ShouldRun());
            Assert.True(action.Run().Success);

            // The folder survives only when deleteDirectory is false. In that case it must be
            // empty, and ShouldRun turns false because nothing is left to delete.
            Assert.Equal(!deleteDirectory, Directory.Exists(target));
            if (!deleteDirectory)
            {
                Assert.Empty(Directory.GetFileSystemEntries(target));
                Assert.False(action.ShouldRun());
            }
        }

        [Fact]
        public void CreateWebConfigAction_writes_connection_strings_that_LoadWebConfigDetails_reads_back()
        {
            // The starting file's appSettings entry checks that existing settings are kept while
            // the action adds its own sections.
            File.WriteAllText(Path.Combine(root, "web.config"),
                "<configuration><appSettings><add key=\"Environment\" value=\"Test\" /></appSettings></configuration>");
            var details = new WebConfigDetails
            {
                DBServerName = "127.0.0.1",
                DBUsername = "eda",
                DBPassword = "secret",
                DorlavexMasterName = "Master1",
                DorlavexSyncName = "Sync1",
                MachineKeyEntry = "<machineKey validationKey=\"AB\" decryptionKey=\"CD\" />"
            };

            Assert.True(new CreateWebConfigAction(root, details).Run().Success);

            var config = XDocument.Load(Path.Combine(root, "web.config")).Root;
            Assert.Equal("Test", (string)config.Element("appSettings").Element("add").Attribute("value"));
            // The MachineKeyEntry text is placed as a machineKey element under system.web.
            Assert.Equal("AB", (string)config.Element("system.web").Element("machineKey").Attribute("validationKey"));

            var loaded = WebConfigUtilities.LoadWebConfigDetails(root);
            Assert.Equal("127.0.0.1", loaded.DBServerName);
            Assert.Equal("eda", loaded.DBUsername);
            Assert.Equal("secret", loaded.DBPassword);
            // A user name and password were given, so the loaded details report SQL login rather
            // than integrated security. No CRM name was set, so it loads as an empty string.
            Assert.False(loaded.DBIsUsingIntegratedSecurity);
            Assert.Equal("Master1", loaded.DorlavexMasterName);
            Assert.Equal("Sync1", loaded.DorlavexSyncName);
            Assert.Equal("", loaded.CRMDatabaseName);
            Assert.True(loaded.ConnectionStrings.ContainsKey("DorlavexMaster"));
        }

        [Fact]
        public void A_folder_without_web_config_gives_details_with_nothing_loaded_that_the_install_goes_on_with()
        {
            // As WebServerPage's Next: the details are stored and their carried-over entries copied; the credential
            // page and the LDAP step (InstallWork) read them after, and InstallWork writes the new web.config.
            var config = Configuration.Instance;
            config.NewWebConfigDetails = new WebConfigDetails { DBServerName = "127.0.0.1", DBUsername = "eda", DBPassword = "secret", DorlavexMasterName = "Master1" };
            // Loading from a folder with no web.config does not throw. It gives details with null
            // connection strings and user name that report Dorlavex authentication.
            config.ExistingWebConfigDetails = WebConfigUtilities.LoadWebConfigDetails(root);
            // The machine key and session state entries copied here come from those empty details,
            // and CreateWebConfig must still write a file that loads back.
            config.NewWebConfigDetails.MachineKeyEntry = config.ExistingWebConfigDetails.MachineKeyEntry;
            config.NewWebConfigDetails.SessionStateEntry = config.ExistingWebConfigDetails.SessionStateEntry;

            Assert.Null(config.ExistingWebConfigDetails.ConnectionStrings);
            Assert.Null(config.ExistingWebConfigDetails.DBUsername);
            Assert.True(config.ExistingWebConfigDetails.IsUsingDorlavexAuthentication);

            WebConfigUtilities.CreateWebConfig(new DirectoryInfo(root), config.NewWebConfigDetails);
            Assert.Equal("Master1", WebConfigUtilities.LoadWebConfigDetails(root).DorlavexMasterName);
        }

        [Fact]
        public void ActionContext_runs_queue_in_order_skips_actions_that_need_not_run_and_stops_at_a_failure()
        {
            var existing = Path.Combine(root, "existing");
            Directory.CreateDirectory(existing);
            var blockedByFile = Path.Combine(root, "file");
            File.WriteAllText(blockedByFile, "x");

            var context = new ActionContext();
            var started = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var errors = new System.Collections.Concurrent.ConcurrentQueue<string>();
            bool? finished = null;
            var done = new ManualResetEventSlim();
            context.ActionStarted += (s, e) => started.Enqueue(e.Value);
            context.ErrorPosted += (s, e) => errors.Enqueue(e.Value);
            context.QueueFinished += (s, e) => { finished = e.Value; done.Set(); };

            context.AddActionToQueue(new CreateDirectoryAction("S", "one", Path.Combine(root, "one")));
            // This folder already exists, so ShouldRun is false and the action is skipped without
            // raising ActionStarted.
            context.AddActionToQueue(new CreateDirectoryAction("S", "skipped", existing));
            // A file stands where the folder should go, so this action fails and ends the queue.
            context.AddActionToQueue(new CreateDirectoryAction("S", "fails", blockedByFile + Path.DirectorySeparatorChar + "sub"));
            // Queued after the failing action, this one never runs.
            context.AddActionToQueue(new CreateDirectoryAction("S", "never", Path.Combine(root, "never")));
            // StartQueue returns at once, and the queue runs elsewhere until QueueFinished sets
            // done.
            context.StartQueue();

            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            // The pause lets any event raised after QueueFinished reach the queues before they are
            // checked.
            Thread.Sleep(200);
            Assert.False(finished);
            // Sorting makes the check independent of arrival order; only "one" and "fails" raised
            // ActionStarted.
            Assert.Equal(new[] { "fails", "one" }, started.OrderBy(a => a).ToArray());
            Assert.True(Directory.Exists(Path.Combine(root, "one")));
            Assert.False(Directory.Exists(Path.Combine(root, "never")));
            Assert.Single(errors);
            // 75 matches three of the four queued actions: the one that ran, the skipped one and
            // the failed one.
            Assert.Equal(75, context.PercentageComplete());
        }

        [Fact]
        public void ActionContext_ends_the_queue_as_failed_when_an_action_throws()
        {
            var context = new ActionContext();
            bool? finished = null;
            var done = new ManualResetEventSlim();
            context.QueueFinished += (s, e) => { finished = e.Value; done.Set(); };

            // The folder is missing, so the action throws while checking whether it should run.
            context.AddActionToQueue(new DeleteFilesFromDirectoryAction("S", "Deleting", Path.Combine(root, "missing")));
            context.StartQueue();

            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            // An exception from ShouldRun ends the queue with false, just as a failed Run does.
            Assert.False(finished);
        }
    }
}
