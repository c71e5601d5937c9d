using System.Collections.Generic;
using Dorlavex.Master.Connections;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.Installation
{
	/// <summary>
	/// Server-level operations run against the database server rather than a single database.
	/// </summary>
	public interface IDbServerFacade
	{
		IList<string> GetAllDatabaseNames();

		/// <summary>
		/// Sets up DB user with provided settings. Modifies the \AppSettings.May reach out to secrets manager if there is
		/// a need to create or update a secret.
		/// </summary>
		/// <param name="dbUser">DB user with all its properties already created</param>
		void SetUp(DbUser dbUser);
	}
}
