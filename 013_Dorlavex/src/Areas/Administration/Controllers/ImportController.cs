/*
 * Bulk-creates users in the master store, either from directory (LDAP) accounts not yet in master
 * or from an uploaded comma-separated file. Upload parses the file into a fixed eight-column table
 * and stores it in the user import cache. UserGrid shows either that cached table or the directory
 * users, and DatabaseGrid lists ready databases, each with a period dropdown. Save then creates
 * one user per submitted username, fills details from the directory list or the cached row, and
 * applies licences, database access, folders, exports and query logging. In the file path, Upload
 * must run before UserGrid and Save, because both read the table it caches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources.Language;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Dorlavex.Cloud;
using Dorlavex.Security.AntiForgery;
using Dorlavex.Security;
using Dorlavex.UserEmails;
using Dorlavex.Extensions;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.Identity;
using Shared.GuidProvider;
using Shared.Logging;
using Shared.Extensions;

namespace Dorlavex.Areas.Administration.Controllers
{
    /// <summary>
    /// Every action calls Authorise before doing any work. Save and Upload also carry the
    /// anti-forgery attribute; the two grid actions do not.
    /// </summary>
    public class ImportController : BaseController
    {
        public ImportController(ILicenceSettingContext licenceSettings, ISystemSettingRepository systemSettings, ISendEmailSignInDetails sendEmailSignInDetails, IGuidProvider guidProvider, IUserLoginAttemptContext userLoginAttemptContext, IUserContext userContext)
        {
            LicenceSettings = licenceSettings;
            SystemSettings = systemSettings;
            SendEmailSignInDetails = sendEmailSignInDetails;
            GuidProvider = guidProvider;
            UserLoginAttemptContext = userLoginAttemptContext;
            UserContext = userContext;
        }

        private ILicenceSettingContext LicenceSettings { get; }

        private ISystemSettingRepository SystemSettings { get; }
        private ISendEmailSignInDetails SendEmailSignInDetails { get; }
        private IGuidProvider GuidProvider { get; }
        private IUserLoginAttemptContext UserLoginAttemptContext { get; }
        private IUserContext UserContext { get; }

        [HttpPost]
        public JsonResult DatabaseGrid(Extensions.Table.Request request)
        {
            Authorise();

            var table = new DataTable();

            table.Columns.Add("Display Name", typeof(string));
            table.Columns.Add("Database ID", typeof(int));
            // Defined Period is never filled in the rows themselves; its cell content comes from
            // the formatter set below.
            table.Columns.Add("Defined Period", typeof(string));

            // Runs once, before the per-database DatabaseIsReady checks in the loop. Only
            // databases that pass that check become grid rows.
            master.ReadyDatabaseIDs();

            foreach (var database in master.Databases)
            {
                if (master.DatabaseIsReady(database))
                {
                    DataRow row = table.NewRow();
                    // Falls back to Name when DisplayName is null, empty or whitespace. For
                    // example, DisplayName "  " with Name "Sales" shows "Sales".
                    row["Display Name"] = string.IsNullOrWhiteSpace(database.DisplayName) ? database.Name : database.DisplayName;
                    row["Database ID"] = database.ID;
                    table.Rows.Add(row);
                }
            }

            // When the client sends no sort column, the grid sorts by Display Name.
            if (string.IsNullOrEmpty(request.SortColumn))
            {
                request.SortColumn = "Display Name";
            }
            var p = new Extensions.Table(table)
            {
                KeyField = "Display Name"
            };

            // The ID stays in the data so the formatter can look the database up, but it is hidden
            // from the grid.
            p.Columns.Single(c => c.Name == "Database ID").IsVisible = false;

            // Builds an HTML select for each row. Its data-database attribute holds the database
            // ID, and its options are that database's defined periods, after an empty first option
            // so no period is preselected. Period names are HTML-encoded; IDs are integers and are
            // written unquoted.
            p.Columns.Single(c => c.Name == "Defined Period").Formatter = delegate (DataRow row, string _name)
            {
                var database = master.Databases.Find((int)row["Database ID"]);
                var sb = new StringBuilder(string.Format("<select class='form-control' data-period data-database='{0}'>", database.ID));
                sb.Append("<option></option>");
                foreach (DefinedPeriod period in master.DefinedPeriods.Where(dp => dp.DatabaseID == database.ID))
                {
                    sb.Append(string.Format("<option value = {0}>{1}</option>", period.ID, period.Name.HtmlEncode()));
                }
                sb.Append("</select>");
                return sb.ToString();
            };

            return Json(p.Process(table, request));
        }
        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Save(
            List<string> users,
            Dictionary<int, int> databases,
            string dorlavexLicence,
            bool? crmLicence,
            bool? rebatesLicence,
            string groupName,
            string territory,
            string team,
            List<int> folders,
            List<int> exports,
            bool logging,
            bool forceChange,
            bool emailDetails
            )
        {
            // Local helper shared by both branches. It copies the requested licences onto the user
            // and treats null CRM or rebates flags as false. For the "Viewer" licence it also
            // switches the user to the viewer profile.
            void SetLicenceFields(User user)
            {
                user.DorlavexLicence = dorlavexLicence;
                user.CRMLicence = (crmLicence.HasValue && crmLicence.Value);
                user.RebatesLicence = (rebatesLicence.HasValue && rebatesLicence.Value);
                if (dorlavexLicence == "Viewer")
                {
                    user.ProfileID = AppContext.Master.Profiles.GetViewerProfile().ID;
                }
            }
            try
            {
                Authorise();

                // All checks run before any user is created, and each is made against users.Count.
                // A batch of 5 names needs room for 5 more licences of every requested kind. A
                // failed check throws, and the catch turns it into an error result.
                if (!LicenceSettings.IsLicenceKeyValid())
                {
                    throw new Exception(LanguageResources.LicenceKeyIsInvalid);
                }

                if (!LicenceSettings.CanAddUsersWithDorlavexLicence(users.Count, dorlavexLicence))
                {
                    throw new Exception(LanguageResources.LicenceCountExceeded);
                }

                if (crmLicence.HasValue && crmLicence.Value && !LicenceSettings.CanAddUsersWithCRMLicence(users.Count))
                {
                    throw new Exception(LanguageResources.CRM_LICENCE_COUNT_EXCEEDED);
                }

                if (rebatesLicence.HasValue && rebatesLicence.Value && !LicenceSettings.CanAddUsersWithRebatesLicence(users.Count))
                {
                    throw new Exception(LanguageResources.REBATES_LICENCE_COUNT_EXCEEDED);
                }

                // Declared outside both loops; each iteration replaces it with the next new user.
                User user = null;
                // Two branches of the same shape: a directory import when LDAP is configured,
                // otherwise an import from the rows cached by Upload.
                if (SystemSettings.IsLDAPConfigured)
                {
                    var ldap = new LDAP(master);
                    // Fetched once before the loop, then searched by trimmed username for each
                    // submitted name.
                    List<User> notUsers = ldap.GetLDAPUsersNotInMaster(AppContext.Master);
                    foreach (string username in users)
                    {
                        // Each user is added, logged, has its login attempts reset and is saved on
                        // its own. The user.ID used below by the UserDatabase, UserFolder and
                        // Setting rows is therefore read after this save. Every later change waits
                        // for the single SaveChanges after both branches.
                        user = new User { Username = username, GlobalID = GuidProvider.NewV7Guid() };
                        master.Users.Add(user);
                        master.AddUserCreatedLog(user);
                        UserLoginAttemptContext.ResetLoginAttempts(Username.From(username));
                        master.SaveChanges();

                        string email = "";
                        string name = "";
                        foreach (User newUser in notUsers)
                        {
                            // Matches on trimmed usernames and stops at the first match; an empty
                            // directory name falls back to the username. With no match, the user
                            // gets no name, email or phone details.
                            if (newUser.Username.Trim() == username.Trim())
                            {
                                user.Name = name = string.IsNullOrEmpty(newUser.Name) ? username : newUser.Name;
                                user.Phone = newUser.Phone;
                                user.Mobile = newUser.Mobile;
                                user.Email = email = newUser.Email;
                                break;
                            }
                        }

                        SetLicenceFields(user);

                        // Only admins allowed to manage database access attach databases. Each
                        // entry maps a database ID to a default period ID, and entries with a zero
                        // key or value are skipped. For example, {3:7, 4:0} adds only database 3
                        // with period 7.
                        if (master.User.CanAdminister("UsersDatabaseAccess"))
                        {
                            foreach (KeyValuePair<int, int> db in databases)
                            {
                                if (db.Key != 0 && db.Value != 0)
                                {
                                    // Sequence is one past the highest Sequence among the user's
                                    // UserDatabases, or 1 when there are none.
                                    var ud = new UserDatabase
                                    {
                                        UserID = user.ID,
                                        DatabaseID = db.Key,
                                        DefaultPeriodID = db.Value,
                                        Sequence = (user.UserDatabases.Max(ub => ub.Sequence) ?? 0) + 1,
                                        Split = ""
                                    };
                                    master.UserDatabases.Add(ud);
                                }
                            }
                        }

                        // Admins without AllUsers rights can only create users in their own group,
                        // territory and team. Other admins supply these values, and empty strings
                        // are stored as null.
                        if (!master.User.CanAdminister("AllUsers"))
                        {
                            user.GroupName = master.User.GroupName;
                            user.Territory = master.User.Territory;
                            user.Team = master.User.Team;
                        }
                        else
                        {
                            user.GroupName = (!string.IsNullOrEmpty(groupName) ? groupName : null);
                            user.Territory = (!string.IsNullOrEmpty(territory) ? territory : null);
                            user.Team = (!string.IsNullOrEmpty(team) ? team : null);
                        }

                        // Set for every user created in this branch; the file branch never sets
                        // it.
                        user.IsLDAPAuthenticated = true;

                        if (folders != null)
                        {
                            foreach (var folderID in folders)
                            {
                                master.UserFolders.Add(new UserFolder() { UserID = user.ID, FolderID = folderID, Sequence = 0 });
                            }
                        }

                        if (exports != null)
                        {
                            foreach (var exportID in exports)
                            {
                                // Single throws if an export ID does not exist, which sends the
                                // whole request to the catch.
                                user.Exports.Add(master.Exports.Single(e => e.ID == exportID));
                            }
                        }

                        if (logging)
                        {
                            // The LogQuery setting is matched case-insensitively: an existing one
                            // is set to "true", otherwise a new one is added.
                            if (user.Settings.Any(s => s.Name.ToLower() == "logquery"))
                            {
                                user.Settings.Single(s => s.Name.ToLower() == "logquery").Value = "true";
                            }
                            else
                            {
                                var logQuerySetting = new Setting { UserID = user.ID, Name = "LogQuery", Value = "true" };
                                user.Settings.Add(logQuerySetting);
                            }
                        }

                        // Directory users are sent sign-in details without a password, and only
                        // when the directory gave an email.
                        if (emailDetails && !string.IsNullOrWhiteSpace(user.Email))
                        {
                            SendEmailSignInDetails.Send(user, null);
                        }
                    }
                }
                else
                {
                    // These are the rows stored by Upload. Each submitted username is looked up in
                    // them by exact, case-sensitive match.
                    System.Data.DataTable fileTable = AppContext.Cache.UserImportDataCache.RetrieveData();
                    foreach (string username in users)
                    {
                        user = new User { Username = username, GlobalID = GuidProvider.NewV7Guid() };
                        master.Users.Add(user);
                        master.AddUserCreatedLog(user);
                        UserLoginAttemptContext.ResetLoginAttempts(Username.From(username));
                        master.SaveChanges();

                        string email = null;
                        string name = null;
                        string pass = null;

                        // Unlike the directory branch, this loop does not stop at the first match,
                        // so a later row with the same username overwrites earlier values.
                        foreach (DataRow row in fileTable.Rows)
                        {
                            if (row["Username"].ToString() == username) //username in file = iterated username
                            {
                                if (row["Display Name"].ToString().Length == 0)
                                {
                                    user.Name = name = username;
                                }
                                else
                                {
                                    user.Name = name = row["Display Name"].ToString();
                                }

                                user.Email = email = row["Email"].ToString();
                                user.Phone = row["Telephone"].ToString();
                                user.Mobile = row["Mobile"].ToString();
                                user.Territory = row["Territory"].ToString();
                                user.GroupName = row["Group"].ToString();
                                pass = row["Password"].ToString();
                                // The password is set only if it passes the system password rules
                                // for this username, and forceChange then expires it. An invalid
                                // password becomes the empty string, and a username with no
                                // matching row leaves pass null. Either value is what the email
                                // below sends.
                                if (SystemSettings.IsPasswordValid(pass, user.Username))
                                {
                                    UserContext.SetPassword(UserId.From(user.ID), pass);
                                    if (forceChange)
                                    {
                                        UserContext.ExpirePassword(UserId.From(user.ID));
                                    }
                                }
                                else
                                {
                                    pass = "";
                                }
                            }
                        }

                        SetLicenceFields(user);

                        if (master.User.CanAdminister("UsersDatabaseAccess"))
                        {
                            foreach (KeyValuePair<int, int> db in databases)
                            {
                                if (db.Key != 0 && db.Value != 0)
                                {
                                    var ud = new UserDatabase
                                    {
                                        UserID = user.ID,
                                        DatabaseID = db.Key,
                                        DefaultPeriodID = db.Value,
                                        Sequence = (user.UserDatabases.Max(ub => ub.Sequence) ?? 0) + 1,
                                        Split = ""
                                    };
                                    master.UserDatabases.Add(ud);
                                }
                            }
                        }

                        // Unlike the directory branch, an empty submitted value keeps what the
                        // file row gave instead of clearing it. For example, a blank territory
                        // with file territory "North" stays "North". Team has no file column, so a
                        // blank team leaves it unchanged.
                        if (!master.User.CanAdminister("AllUsers"))
                        {
                            user.GroupName = master.User.GroupName;
                            user.Territory = master.User.Territory;
                            user.Team = master.User.Team;
                        }
                        else
                        {
                            user.GroupName = (!string.IsNullOrEmpty(groupName) ? groupName : user.GroupName);
                            user.Territory = (!string.IsNullOrEmpty(territory) ? territory : user.Territory);
                            user.Team = (!string.IsNullOrEmpty(team) ? team : user.Team);
                        }

                        // A null list is treated as empty here, which matches the explicit null
                        // checks in the directory branch.
                        foreach (var folderID in folders ?? new List<int>())
                        {
                            master.UserFolders.Add(new UserFolder() { UserID = user.ID, FolderID = folderID, Sequence = 0 });
                        }

                        foreach (var exportID in exports ?? new List<int>())
                        {
                            user.Exports.Add(master.Exports.Single(e => e.ID == exportID));
                        }

                        if (logging)
                        {
                            if (user.Settings.Any(s => s.Name.ToLower() == "logquery"))
                            {
                                user.Settings.Single(s => s.Name.ToLower() == "logquery").Value = "true";
                            }
                            else
                            {
                                var logQuerySetting = new Setting { UserID = user.ID, Name = "LogQuery", Value = "true" };
                                user.Settings.Add(logQuerySetting);
                            }
                        }

                        // Checks the email taken from the matched row, not user.Email, and sends
                        // the password chosen above.
                        if (emailDetails && !string.IsNullOrWhiteSpace(email))
                        {
                            SendEmailSignInDetails.Send(user, pass);
                        }
                    }
                }

                // Commits the database links, folders, exports, settings and field changes made
                // after each per-user save.
                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception e)
            {
                // If the exception two levels down has the exact message "Licence key is not
                // valid", that inner exception is reported instead of its wrapper. Every other
                // failure is reported as thrown.
                return e.InnerException?.InnerException?.Message == "Licence key is not valid" ? ExceptionResult(e.InnerException.InnerException) : ExceptionResult(e);
            }
        }

        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Upload()
        {
            try
            {
                Authorise();

                // Only the first posted file is read.
                var file = Request.Files[0];

                int fileSize = file.ContentLength;
                string fileName = file.FileName;
                string mimeType = file.ContentType;

                // The column order matches the field order expected on each CSV line. Save and
                // UserGrid read these column names.
                var dataTable = new DataTable();

                dataTable.Columns.Add("Username", typeof(string));
                dataTable.Columns.Add("Display Name", typeof(string));
                dataTable.Columns.Add("Email", typeof(string));
                dataTable.Columns.Add("Telephone", typeof(string));
                dataTable.Columns.Add("Mobile", typeof(string));
                dataTable.Columns.Add("Territory", typeof(string));
                dataTable.Columns.Add("Group", typeof(string));
                dataTable.Columns.Add("Password", typeof(string));

                // These are all the MIME types allowed to upload for CSV files. Applications that can't indentify the MIME types have to upload using octet-stream
                var mimeTypes = new List<string> { "application/vnd.ms-excel", "text/csv", "text/plain", "application/octet-stream" };

                // Any other MIME type skips parsing, but an empty table is still cached, replacing
                // any earlier upload.
                if (mimeTypes.Contains(mimeType))
                {
                    System.IO.Stream fileStream = file.InputStream;
                    // Existing usernames, trimmed and lower-cased, so the comparisons below ignore
                    // case and surrounding spaces.
                    var usernamesInMaster = master.Users.Select(u => u.Username.Trim().ToLower());
                    var newUsernames = new List<string> { };
                    using (var reader = new StreamReader(fileStream))
                    {
                        while (!reader.EndOfStream)
                        {
                            // A plain split on every comma with no quoting, so a comma inside a
                            // field shifts all later fields. Missing trailing fields stay unset;
                            // for example, "jsmith,J Smith" fills only Username and Display Name.
                            var set = reader.ReadLine().Split(',');
                            var row = dataTable.NewRow();
                            // Lines whose username already exists in master, or whose first field
                            // is empty, are dropped.
                            if (!usernamesInMaster.Contains(set[0].Trim().ToLower()))
                            {
                                if (set[0].Length != 0)
                                {
                                    // A username repeated within the file gets "_1" appended, so a
                                    // second "jsmith" row becomes "jsmith_1". The name recorded in
                                    // newUsernames is always the unsuffixed lower-case form.
                                    if (newUsernames.Contains(set[0].Trim().ToLower()))
                                    {
                                        row["Username"] = set[0].Trim() + "_1";
                                    }
                                    else
                                    {
                                        row["Username"] = set[0].Trim();
                                    }
                                    if (set.Length >= 2) row["Display Name"] = set[1].Trim();
                                    if (set.Length >= 3) row["Email"] = set[2].Trim();
                                    if (set.Length >= 4) row["Telephone"] = set[3].Trim();
                                    if (set.Length >= 5) row["Mobile"] = set[4].Trim();
                                    if (set.Length >= 6) row["Territory"] = set[5].Trim();
                                    if (set.Length >= 7) row["Group"] = set[6].Trim();
                                    if (set.Length >= 8) row["Password"] = set[7].Trim();
                                    dataTable.Rows.Add(row);
                                    newUsernames.Add(set[0].Trim().ToLower());
                                }
                            }
                        }
                    }
                }
                // Stored even when nothing was parsed; UserGrid and Save read this table later.
                AppContext.Cache.UserImportDataCache.StoreData(dataTable);

                return Json(new { });
            }
            catch (Exception e)
            {
                return ExceptionResult(e);
            }
        }

        [HttpPost]
        public JsonResult UserGrid(Extensions.Table.Request request)
        {
            Authorise();

            var table = new DataTable();

            // With LDAP configured, the grid lists directory users not yet in master in five
            // columns, with no password. Otherwise it shows the table cached by Upload.
            if (SystemSettings.IsLDAPConfigured)
            {
                table.Columns.Add("Username", typeof(string));
                table.Columns.Add("Display Name", typeof(string));
                table.Columns.Add("Email", typeof(string));
                table.Columns.Add("Telephone", typeof(string));
                table.Columns.Add("Mobile", typeof(string));

                var ldap = new LDAP(master);

                List<User> ldapUsersNotInMaster = ldap.GetLDAPUsersNotInMaster(AppContext.Master);

                // A null directory result leaves the grid with its columns but no rows.
                if (ldapUsersNotInMaster != null)
                {
                    foreach (var ldapUser in ldapUsersNotInMaster)
                    {
                        DataRow row = table.NewRow();
                        row["Username"] = ldapUser.Username;
                        row["Display Name"] = ldapUser.Name;
                        row["Telephone"] = ldapUser.Phone;
                        row["Mobile"] = ldapUser.Mobile;
                        row["Email"] = ldapUser.Email;
                        table.Rows.Add(row);
                    }
                }
            }
            else
            {
                table = AppContext.Cache.UserImportDataCache.RetrieveData();
            }

            var p = new Extensions.Table(table)
            {
                KeyField = "Username"
            };

            // In file mode, rows whose Password fails the system password rules for that username
            // get the "error" CSS class. Save creates those users without setting a password.
            if (!SystemSettings.IsLDAPConfigured)
            {
                p.RowCss = delegate (DataRow row) { return (row.ToString() != "" ? (SystemSettings.IsPasswordValid(row["Password"].ToString(), row["Username"].ToString()) == false ? "error" : "") : ""); };
            }

            return Json(p.Process(table, request));
        }

    }
}
