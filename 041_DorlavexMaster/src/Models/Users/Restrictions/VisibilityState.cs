namespace Dorlavex.Master.Models.Users.Restrictions
{
    /// <summary>
    /// Visible filters are shown greyed out and cannot be set; hidden filters are not shown.
    /// </summary>
    public enum VisibilityState
	{
		/// <summary>
		/// For UI Purposes.
		/// This filter will be grayed out for users to see, but they will not be able to set it.
		/// </summary>
		Visible,
		Hidden
	}
}
