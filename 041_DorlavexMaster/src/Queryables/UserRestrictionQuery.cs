/*
 * Filters restriction rows down to chosen users and databases and decides which restriction XML
 * applies to a row. The query and consume methods share the same filter, and the consume method
 * returns it as an enumerable. CurrentRestrictionFor prefers the user's own database restriction,
 * then falls back to the row's default, and finally to an empty RestrictionXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DelegateDecompiler;
using Dorlavex.Identity;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Queryables;

public class UserRestrictionQuery<TDatabase, TUser, TUserDatabase, TSetting> : IUserRestrictionQuery
    where TDatabase : class, IDatabaseModel
    where TUser : class, IUserModel
    where TUserDatabase : class, IUserDatabaseModel
    where TSetting : class, ISetting
{
    private IQueryable<IUserRestrictionQuery.Row> Queryable { get; }
    
    public IQueryable<IUserRestrictionQuery.Row> QueryByUsersAndDatabases(IEnumerable<UserId> userIds, IEnumerable<DatabaseId> databaseIds)
    {
            // Both id sets are unwrapped to plain values and listed once, so the Contains tests
            // compare raw ids.
            var databaseIdValues = databaseIds.Select(id => id.Value).ToList();
            var userIdValues = userIds.Select(id => id.Value).ToList();


            // A row must match both a requested database and a requested user; an empty list for
            // either side yields no rows.
            var rows = Queryable.Where(item => databaseIdValues.Contains(item.DatabaseId))
                       .Where(item => userIdValues.Contains(item.UserId));

            return rows;
        }

    public IEnumerable<IUserRestrictionQuery.Row> ConsumeByUsersAndDatabases(IEnumerable<UserId> userIds, IEnumerable<DatabaseId> databaseIds) =>
        QueryByUsersAndDatabases(userIds, databaseIds).Decompile().AsEnumerable();

    public RestrictionXml CurrentRestrictionFor(IUserRestrictionQuery.Row row)
    {
        RestrictionXml? DefaultRestriction() => !string.IsNullOrEmpty(row.DefaultRestrictionXml)? RestrictionXml.FromXml(row.DefaultRestrictionXml) : null;
        // A missing UserDatabase and a null or empty RestrictionXml both count as no user
        // restriction, which lets the default apply.
        RestrictionXml? UserRestriction() => !string.IsNullOrEmpty(row.UserDatabase?.RestrictionXml)? RestrictionXml.FromXml(row.UserDatabase!.RestrictionXml!) : null;

        // With an empty user restriction and a default set, the default is parsed and returned;
        // with neither, a new RestrictionXml is returned, so the result is never null.
        return UserRestriction() ?? DefaultRestriction() ?? new RestrictionXml();
    }
}
