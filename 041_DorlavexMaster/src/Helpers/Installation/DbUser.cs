/*
 * Describes one login to set up on the database server: its name and password, the databases it
 * may use, the table-level permissions to apply, whether it is read-only, and whether its
 * credentials should be stored. DbUser checks its inputs once in the constructor and then exposes
 * them through get-only properties. It serves as the login, multi-database user and permissible
 * view at the same time.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Installation
{
    public partial interface IMultiDbUser : IDbServerLogin
    {
        /// <summary>
        /// Names of the databases on which the login should get a user.
        /// </summary>
        IEnumerable<string> PermittedDatabases { get; }
    }

    public class DbUser : IDbServerLogin, IMultiDbUser, IPermissible
    {
        public DbUser(
            string loginName, 
            string password, 
            IEnumerable<string> permittedDatabases, 
            IEnumerable<Permission> permissions, 
            bool isReadOnly, 
            bool shouldSaveCredentials = false)
        {
            // Whitespace-only names and passwords are rejected just like null or empty ones. The
            // two collections only need to be non-null and may be empty.
            if (string.IsNullOrWhiteSpace(loginName))
            {
                throw new ArgumentException("loginName must be provided and cannot be empty.");
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException("password must be provided and cannot be empty.");
            }

            LoginName = loginName;
            Password = password;
            PermittedDatabases = permittedDatabases ?? throw new ArgumentNullException(nameof(permittedDatabases));
            Permissions = permissions ?? throw new ArgumentNullException(nameof(permissions));
            IsReadOnly = isReadOnly;
            ShouldSaveCredentials = shouldSaveCredentials;
        }

        /// <inheritdoc />
        public string LoginName { get; }

        /// <inheritdoc />
        public string Password { get; }

        /// <inheritdoc />
        public IEnumerable<string> PermittedDatabases { get; }

        /// <inheritdoc />
        public IEnumerable<Permission> Permissions { get; }

        /// <inheritdoc />
        public bool IsReadOnly { get; }

        /// <inheritdoc />
        public bool ShouldSaveCredentials { get; }
    }
}
