/*
 * Empties a directory as a queued installer step, removing its subdirectories depth first and then
 * its files, and can also remove the directory itself. ShouldRun skips the step when the directory
 * has no files or subdirectories. Any exception during Run is posted and returned as a failed
 * result.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using InstallerLib.Actions;

namespace TelsaTra.InstallerLib.Actions
{
	internal class DeleteFilesFromDirectoryAction : InstallerAction
	{
		public bool DeleteDirectory;
		public string Path;

		public DeleteFilesFromDirectoryAction(string sectionText, string actionText, string path, bool deleteDirectory = false)
		{
			SectionText = sectionText;
			ActionText = actionText;
			DeleteDirectory = deleteDirectory;
			Path = path;
		}

		public override ActionResult Run()
		{
			try
			{
				try
				{
					// Remove all files and subdirectories from the app directory
					var directoryInfo = new DirectoryInfo(Path);

					// When DeleteDirectory is false the directory itself is kept and only its
					// contents are removed.
					deleteFilesAndSubdirectories(directoryInfo);

					if (DeleteDirectory)
						directoryInfo.Delete();
				}
				catch { throw; }
				return new ActionResult(true);
			}
			catch (Exception ex)
			{
				PostException(ex);
				return new ActionResult(false);
			}
		}

		public override bool ShouldRun()
		{
			var directoryInfo = new DirectoryInfo(Path);

			return directoryInfo.GetFiles().Count() > 0 || directoryInfo.GetDirectories().Count() > 0;
		}

		private void deleteFilesAndSubdirectories(DirectoryInfo directory)
		{
			// delete directories
			foreach (var subdirectory in directory.GetDirectories())
			{
				// Each subdirectory is emptied by recursion first, because the non-recursive
				// Delete call below throws on a directory that still has entries.
				deleteFilesAndSubdirectories(subdirectory);
				subdirectory.Delete();
			}

			// delete files
			foreach (var file in directory.GetFiles())
				file.Delete();

			Thread.Sleep(100); // HACK: this should fix permission issues when calling Delete methods of FileInfo or DirectoryInfo
		}

	}
}
