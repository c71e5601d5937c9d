/*
 * Creates one directory as a queued installer step and skips it when the directory already exists.
 * On an exception it posts the error and returns a failed result, which makes ActionContext stop
 * the queue.
 */
using System;
using InstallerLib.Actions;
using System.IO;

namespace TelsaTra.InstallerLib.Actions
{
	internal class CreateDirectoryAction : InstallerAction
	{
		public string Path;

		public CreateDirectoryAction(string sectionText, string actionText, string path)
		{
			SectionText = sectionText;
			ActionText = actionText;
			Path = path;
		}

		public override ActionResult Run()
		{
			try
			{
				var directoryInfo = new DirectoryInfo(Path);
				directoryInfo = Directory.CreateDirectory(Path);

				return new ActionResult(true);
			}
			catch (Exception ex)
			{
				PostException(ex);
				return new ActionResult(false);
			}
		}

		/// <summary>
		/// ActionContext checks this before Run. A false result skips the step but still counts it
		/// toward progress.
		/// </summary>
		public override bool ShouldRun()
		{
			var directoryInfo = new DirectoryInfo(Path);
			return !directoryInfo.Exists;
		}
	}
}
