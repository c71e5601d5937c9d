/*
 * Writes the web configuration into the given directory by passing that directory and the supplied
 * details to WebConfigUtilities.CreateWebConfig. The section and action texts are fixed.
 */
using System;
using System.IO;
using InstallerLib.Actions;
using TelsaTra.InstallerLib.Actions;
using TelsaTra.Controller;

namespace TelsaTra.InstallerLib.Actions
{
	internal class CreateWebConfigAction : InstallerAction
	{
		public string Path;
		public WebConfigDetails WebConfigDetails;

		public CreateWebConfigAction(string path, WebConfigDetails webConfigDetails)
		{
			SectionText = "Setting Up EDA Application";
			ActionText = "Updating web configuration file";
			Path = path;
			WebConfigDetails = webConfigDetails;
		}

		/// <summary>
		/// Any exception becomes a false result, which ends the ActionContext queue so no later
		/// steps run.
		/// </summary>
		public override ActionResult Run()
		{
			try
			{
				var pagesDir = new DirectoryInfo(Path);
				WebConfigUtilities.CreateWebConfig(pagesDir, WebConfigDetails);
				return new ActionResult(true);
			}
			catch (Exception ex)
			{
				PostException(ex);
				return new ActionResult(false);
			}
		}
	}
}
