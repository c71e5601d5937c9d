using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;

namespace Shared.Security
{
    /// <summary>
    /// The LDAP directory that users sign in against, reached through System.DirectoryServices with
    /// the configured connection string (e.g. "LDAP://server/DC=example,DC=com") and service account.
    /// When a group is set, only members of that group count as directory users.
    /// </summary>
    public class LDAP
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger(typeof(LDAP).FullName);

        public LDAP(string connectionString, string username, string password, string group)
        {
            ConnectionString = connectionString;
            Username = username;
            Password = password;
            Group = group;
        }

        public string ConnectionString { get; }
        public string Username { get; }
        public string Password { get; }
        public string Group { get; }

        /// <summary>
        /// The directory's users (of the group, when one is set).
        /// </summary>
        public List<LDAPUser> GetUsers()
        {
            using (var root = new DirectoryEntry(ConnectionString, Username, Password))
            using (var searcher = new DirectorySearcher(root, UserFilter(root, null)))
            {
                foreach (var property in new[] { "sAMAccountName", "displayName", "cn", "telephoneNumber", "mobile", "mail" })
                {
                    searcher.PropertiesToLoad.Add(property);
                }
                searcher.PageSize = 1000;

                using (var results = searcher.FindAll())
                {
                    return results.Cast<SearchResult>()
                        .Where(r => Read(r, "sAMAccountName") != null)
                        .Select(r => new LDAPUser
                        {
                            Username = Read(r, "sAMAccountName"),
                            Name = Read(r, "displayName") ?? Read(r, "cn"),
                            Phone = Read(r, "telephoneNumber"),
                            Mobile = Read(r, "mobile"),
                            Email = Read(r, "mail"),
                        })
                        .ToList();
                }
            }
        }

        /// <summary>
        /// True when the directory accepts the user's own credentials and the user belongs to the
        /// group (when one is set). A refused bind is false; a directory that can't be reached throws.
        /// </summary>
        public bool Authenticate(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return false;

            try
            {
                using (var entry = new DirectoryEntry(ConnectionString, username, password))
                using (var searcher = new DirectorySearcher(entry, UserFilter(entry, AccountName(username))))
                {
                    // Binding happens on first use; bad credentials fail here.
                    return searcher.FindOne() != null;
                }
            }
            catch (DirectoryServicesCOMException)
            {
                return false;
            }
            catch (COMException e) when (e.ErrorCode == unchecked((int)0x8007052E))
            {
                // ERROR_LOGON_FAILURE: unknown user name or bad password.
                return false;
            }
        }

        public void LogException(Exception exception)
        {
            Logger.Error(exception, "LDAP error for {0}", ConnectionString);
        }

        private string UserFilter(DirectoryEntry root, string accountName)
        {
            var filter = "(objectCategory=person)(objectClass=user)";
            if (!string.IsNullOrEmpty(accountName))
                filter += $"(sAMAccountName={Escape(accountName)})";
            if (!string.IsNullOrEmpty(Group))
                filter += $"(memberOf={Escape(GroupDistinguishedName(root))})";
            return "(&" + filter + ")";
        }

        /// <summary>
        /// The group setting may be a distinguished name or a group's common name; memberOf needs the
        /// former. A group that can't be found matches nobody.
        /// </summary>
        private string GroupDistinguishedName(DirectoryEntry root)
        {
            if (Group.Contains("="))
                return Group;

            using (var searcher = new DirectorySearcher(root, $"(&(objectClass=group)(cn={Escape(Group)}))"))
            {
                searcher.PropertiesToLoad.Add("distinguishedName");
                var group = searcher.FindOne();
                return (group == null ? null : Read(group, "distinguishedName")) ?? "CN=" + Group;
            }
        }

        /// <summary>
        /// "DOMAIN\user" and "user@domain" both search as "user".
        /// </summary>
        private static string AccountName(string username)
        {
            var slash = username.LastIndexOf('\\');
            if (slash >= 0) return username.Substring(slash + 1);
            var at = username.IndexOf('@');
            return at > 0 ? username.Substring(0, at) : username;
        }

        private static string Read(SearchResult result, string property)
        {
            return result.Properties.Contains(property) && result.Properties[property].Count > 0
                ? result.Properties[property][0]?.ToString()
                : null;
        }

        /// <summary>
        /// RFC 4515 escaping of a value put into a search filter.
        /// </summary>
        private static string Escape(string value)
        {
            return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }
    }
}
