/*
 * Extends IAnyDbConnectionFactory with one extra method that returns an IWrappedSqlConnection.
 */
using Dorlavex.Master.Connections;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.Installation {
	public interface IPrivilegedDbConnectionFactory : IAnyDbConnectionFactory {
		IWrappedSqlConnection CreateServerMasterSqlConnection();
	}
}
