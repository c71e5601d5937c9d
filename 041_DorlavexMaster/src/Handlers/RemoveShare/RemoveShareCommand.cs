namespace Dorlavex.Master.Handlers.RemoveShare
{
	/// <summary>
	/// The favourite whose share is removed for the current user.
	/// </summary>
	public class RemoveShareCommand
	{
		public int FavouriteID { get; set; }
	}
}
