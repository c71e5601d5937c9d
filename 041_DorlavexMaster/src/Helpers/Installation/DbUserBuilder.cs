/*
 * Collects the settings for a DbUser step by step through chained calls, each of which changes
 * this builder and returns it, then validates them in Build. Database names are gathered in a set,
 * so a repeated name is kept once. Build requires a login and a password. It also requires that
 * every database named by a grant or deny is among the permitted databases.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared;
using Shared.Sql;
using static Shared.Sql.Identifier;

namespace Dorlavex.Master.Helpers.Installation
{
    /// <summary>
    /// A builder for building users to use in the Db server.
    /// </summary>
    public class DbUserBuilder
    {
        private Maybe<string> LoginName { get; set; } = Maybe<string>.None;
        private Maybe<string> Password { get; set; } = Maybe<string>.None;
        private HashSet<string> PermittedDatabases { get; } = new HashSet<string>();
        private HashSet<Permission> Permissions { get; } = new HashSet<Permission>();
        private bool IsReadOnly { get; set; } = false;
        private bool ShouldSaveCredentials { get; set; } = false;

        public DbUserBuilder ForLogin(string loginName)
        {
            LoginName = loginName;
            return this;
        }

        public DbUserBuilder WithPassword(string password)
        {
            Password = password;
            return this;
        }

        public DbUserBuilder AsReadOnlyUser()
        {
            IsReadOnly = true;
            return this;
        }

        /// <summary>
        /// Each call adds to the names from earlier calls rather than replacing them. A null
        /// sequence throws when iterated.
        /// </summary>
        public DbUserBuilder ForDatabases(IEnumerable<string> databaseNames)
        {
            foreach (var name in databaseNames)
            {
                PermittedDatabases.Add(name);
            }

            return this;
        }

        /// <summary>
        /// Records a DENY of the given DML mode on one table, with the schema defaulting to dbo.
        /// The database must also be passed to ForDatabases, or Build will throw.
        /// </summary>
        public DbUserBuilder WithSpecificDeny(DmlMode dmlMode, string databaseName, Identifier table, string schema = "dbo")
        {
            Permissions.Add(new Permission(PermissionType.DENY, dmlMode, databaseName, schema, table));
            return this;
        }

        /// <summary>
        /// Works like WithSpecificDeny for several tables in one schema, which has no default here.
        /// Passing no tables adds nothing.
        /// </summary>
        public DbUserBuilder WithSpecificDenies(DmlMode dmlMode, string databaseName, string schema, params Identifier[] tables)
        {
            foreach (var table in tables)
            {
                Permissions.Add(new Permission(PermissionType.DENY, dmlMode, databaseName, schema, table));
            }
            return this;
        }

        public DbUserBuilder WithSpecificGrant(DmlMode dmlMode, string databaseName, Identifier table, string schema = "dbo")
        {
            Permissions.Add(new Permission(PermissionType.GRANT, dmlMode, databaseName, schema, table));
            return this;
        }

        public DbUserBuilder RequiresSavingOfCredentials()
        {
            ShouldSaveCredentials = true;
            return this;
        }

        public DbUser Build()
        {
            if (LoginName.HasNoValue || Password.HasNoValue)
            {
                throw new System.InvalidOperationException("Cannot build a user without a login or password.");
            }

            // Collects each distinct database that a permission refers to. For example, denies on
            // A.t1 and A.t2 plus a grant on B.t3 give [A, B].
            var permittedDatabasesFromGrants = Permissions.Select(p => p.Database).Distinct().ToList();

            // Fewer shared names than permission databases means at least one is not permitted.
            // With [A, B] from permissions and {A, C} permitted, the intersection is [A], 1 < 2,
            // so Build throws. Names must match exactly, including case.
            if (permittedDatabasesFromGrants.Intersect(PermittedDatabases).Count() < permittedDatabasesFromGrants.Count)
            {
                throw new System.InvalidOperationException("Some grants are requested on database(s) that the user do not have access to.");
            }

            // The builder's own sets are passed on, not copies, so later calls on this builder
            // still change the returned user's collections.
            return new DbUser(
                LoginName.GetValueOrThrow(),
                Password.GetValueOrThrow(),
                PermittedDatabases,
                Permissions,
                IsReadOnly,
                ShouldSaveCredentials);
        }
    }
}
