using System;
using TelsaTra.InstallerLib;

namespace InstallerLib.Actions
{
	/// <summary>
	/// One step of an install: ActionContext runs it when ShouldRun allows, under SectionText and
	/// ActionText, and stops the queue when Run gives an unsuccessful result.
	/// </summary>
	public abstract class InstallerAction
	{
		public string ActionText;
		public ActionContext Context;
		public string SectionText;

		public abstract ActionResult Run();

		public virtual bool ShouldRun()
		{
			return true;
		}

		/// <summary>
		/// Posts the exception as an error to the context running this action, if any.
		/// </summary>
		protected void PostException(Exception ex)
		{
			if (Context != null)
				Context.PostError(ex.Message);
		}
	}
}
