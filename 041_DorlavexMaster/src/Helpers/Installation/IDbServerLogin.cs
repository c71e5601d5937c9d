/*
 * Read-only login name and password pair for a database server login.
 */
namespace Dorlavex.Master.Helpers.Installation {
	public interface IDbServerLogin {
		string LoginName { get; }

		string Password { get; }
	}
}
