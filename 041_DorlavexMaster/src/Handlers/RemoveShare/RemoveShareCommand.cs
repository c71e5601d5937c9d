namespace Dorlavex.Master.Handlers.RemoveShare
{
	/// <summary>
	/// The favourite whose share is removed for the given user, or for the current user when none
	/// is given.
	/// </summary>
	public class RemoveShareCommand
	{
		public int FavouriteID { get; set; }
		public int? UserID { get; set; }
	}
}
