/*
 * Looks up rows pairing users with databases for given user and database ids, either as an
 * IQueryable or as a consumed sequence. Each row carries names, the user's database model and a
 * default restriction XML string, and CurrentRestrictionFor returns a RestrictionXml for a single
 * row.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Queryables
{
	public interface IUserRestrictionQuery
	{
		IQueryable<Row> QueryByUsersAndDatabases(IEnumerable<UserId> userIds, IEnumerable<DatabaseId> databaseIds);

		IEnumerable<Row> ConsumeByUsersAndDatabases(IEnumerable<UserId> userIds, IEnumerable<DatabaseId> databaseIds);

		RestrictionXml CurrentRestrictionFor(Row row);

		public record Row
		{
			public string UserName { get; init; }

			public int UserId { get; init; }

			public int DatabaseId { get; init; }

			public string DatabaseName { get; init; }

			public string DatabaseDisplayName { get; init; }

			public IUserDatabaseModel UserDatabase { get; init; }

			public string DefaultRestrictionXml { get; init; }
		}
	}
}
