namespace InstallerLib.Actions
{
	/// <summary>
	/// The outcome of an InstallerAction's Run.
	/// </summary>
	public class ActionResult
	{
		public bool Success;

		public ActionResult(bool success)
		{
			Success = success;
		}
	}
}
