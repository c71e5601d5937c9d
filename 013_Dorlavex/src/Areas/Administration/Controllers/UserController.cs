/*
 * These actions let an administrator manage users over JSON, plus one Index view for editing a
 * single user. They cover audit and query log grids and purges, password changes, deletion,
 * locking, sign-out, each user's database default periods and their order, database restrictions
 * (splits), favourites and dashboards, and a usage chart. Most actions follow the same path: check
 * the caller's permission, turn each GlobalIdentifier into an integer user ID with LookupUserId(s)
 * and GlobalIdentifierLookup, load the user, and check that master.User can administer that user.
 * They then read or change data through the base controller's `master` context and the injected
 * services, and finish with master.SaveChanges. Grid actions fill a DataTable, wrap it in
 * Dorlavex.Extensions.Table with titles and formatters, and return the result of Process. Most
 * changing actions catch exceptions and return them through ExceptionResult instead of throwing.
 */
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dorlavex.Areas.Administration.ViewModels;
using Dorlavex.CRM;
using Request = Dorlavex.Extensions.Table.Request;
using Dorlavex.Identity;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Users.PartnerUser;
using Dorlavex.Master.Converters;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;
using Dorlavex.Models;
using Dorlavex.Models.Master;
using Dorlavex.Models.Rebates;
using Dorlavex.Models.Subscriptions;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources.Language;
using Dorlavex.QueryModels;
using Dorlavex.Security.AntiForgery;
using Dorlavex.SharedModels;
using Dorlavex.Sync.Entities;
using Dorlavex.UserEmails;
using Shared;
using Shared.Exceptions;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Configuration;
using System.Web.Mvc;
using Favourite = Dorlavex.Models.Master.Favourite;
using System.Web.Mvc.Filters;
using HttpUtility = System.Web.HttpUtility;
using System.Data;
using Dorlavex.Master.Contexts.Users;
using Shared.ContextHelpers;

namespace Dorlavex.Areas.Administration.Controllers
{
    /// <summary>
    /// Controller for the administration area's user screens. Shared state is limited to the
    /// injected services below and the `master`/`AppContext` members inherited from BaseController.
    /// </summary>
    public class UserController : BaseController
    {
        /// <summary>
        /// Stores every injected dependency in a get-only property and does nothing else.
        /// </summary>
        public UserController(
            IUserContext userContext,
            ISessionContext sessionContext,
            ILicenceSettingContext licenceSettings,
            ILicenceRequestValidator licenceRequestValidator,
            ISystemSettingRepository systemSettings,
            IFeatureFlagRepository featureFlagRepository,
            IAuthorisationRequestor authorisationRequestor,
            IBookmarkContext bookmarkContext,
            IUserAuthoriser userAuthoriser,
            IRestrictionXmlJsonConverter restrictionXmlConverter,
            IUserDetailsEmailNotifier emailNotifaction,
            IFavouriteContext favourites,
            IDashboardContextWithoutAuth dashboards,
            IPresentationContext presentationContext,
            ISendEmailSignInDetails sendEmailSignInDetails,
            IGlobalIdentifierLookup globalIdentifierLookup,
            IQueryable<EFUser> userQueryable)
        {
            UserContext = userContext;
            SessionContext = sessionContext;
            LicenceSettings = licenceSettings;
            LicenceRequestValidator = licenceRequestValidator;
            SystemSettings = systemSettings;
            FeatureFlagRepository = featureFlagRepository;
            AuthorisationRequestor = authorisationRequestor;
            BookmarkContext = bookmarkContext;
            UserAuthoriser = userAuthoriser;
            RestrictionXmlConverter = restrictionXmlConverter;
            EmailNotification = emailNotifaction;
            Favourites = favourites;
            Dashboards = dashboards;
            Presentations = presentationContext;
            SendEmailSignInDetails = sendEmailSignInDetails;
            GlobalIdentifierLookup = globalIdentifierLookup;
            UserQueryable = userQueryable;
        }

        /// <summary>
        /// These are assigned once in the constructor and never reassigned, so all actions in one
        /// controller instance use the same service instances.
        /// </summary>
        IUserContext UserContext { get; }
        IUserDetailsEmailNotifier EmailNotification { get; }

        ISessionContext SessionContext { get; }
        ILicenceSettingContext LicenceSettings { get; }
        ILicenceRequestValidator LicenceRequestValidator { get; }
        ISystemSettingRepository SystemSettings { get; }
        IFeatureFlagRepository FeatureFlagRepository { get; }
        IAuthorisationRequestor AuthorisationRequestor { get; }
        IBookmarkContext BookmarkContext { get; }
        IUserAuthoriser UserAuthoriser { get; }
        IRestrictionXmlJsonConverter RestrictionXmlConverter { get; }
        IFavouriteContext Favourites { get; }
        IDashboardContextWithoutAuth Dashboards { get; }
        IPresentationContext Presentations { get; }
        ISendEmailSignInDetails SendEmailSignInDetails { get; }
        /// <summary>
        /// Used only by ForceSignOut. There the ID and super/partner filters are added to this
        /// query before AsEnumerable, so they run in the store and not in memory.
        /// </summary>
        IQueryable<EFUser> UserQueryable { get; }
        IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        /// <summary>
        /// Lists the audit log rows recorded against one user. The caller needs the
        /// "Administration_LogsAudit" permission and must also be able to administer that user.
        /// </summary>
        [HttpPost]
        public JsonResult AuditGrid(Request request, GlobalIdentifier userID)
        {
            var authorised = AuthorisationRequestor.IsAuthorised("Administration_LogsAudit");
            if (!authorised) { throw new NotAuthorisedException(); }

            // Turns the client's global identifier into the integer user ID; `.Value` is taken
            // from the result.
            var id = LookupUserId(userID, GlobalIdentifierLookup);
            // Taken before the formatter is built so the Moment lambda can show times in the
            // caller's time zone.
            var timeZoneInfo = master.User.TimeZoneInfo;

            var user = UserContext.WithoutAuth_GetByID(id.Value);
            if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

            // The trimmed username is the key that audit rows are matched on below.
            var userName = user.Username.Trim();

            // The column names added here are the same strings looked up later with
            // table.Columns.Single. Renaming one here without renaming it below makes Single
            // throw.
            DataTable dt = new DataTable();

            dt.Columns.Add("ID", typeof(Int32));
            dt.Columns.Add("Moment", typeof(DateTime));
            dt.Columns.Add("Administrator", typeof(string));
            dt.Columns.Add("Type", typeof(string));
            dt.Columns.Add("Action", typeof(string));
            dt.Columns.Add("Database", typeof(string));
            dt.Columns.Add("Field", typeof(string));
            dt.Columns.Add("From", typeof(string));
            dt.Columns.Add("To", typeof(string));

            // ToArray runs the query once, before any rows are built.
            var logs = master.LogAudits.Where(q => q.Username == userName).ToArray();
            foreach (var item in logs)
            {
                DataRow dr = dt.NewRow();
                dr["ID"] = item.ID;
                dr["Moment"] = item.Moment;
                dr["Administrator"] = item.Administrator;
                dr["Type"] = item.Type;
                dr["Action"] = item.Action;
                dr["Database"] = item.Database;
                dr["Field"] = item.Field;
                // From and To stay DBNull when the log value is null. Otherwise they are cut to 50
                // characters plus "..." and then HTML-encoded. For example, an 80-character value
                // is stored as 53 characters. Encoding runs after the cut, so entities such as
                // "&amp;" can make a short value longer than 50.
                if (item.From != null)
                {
                    var from = item.From.Length > 50 ? item.From.Substring(0, 50) + "..." : item.From;
                    dr["From"] = Server.HtmlEncode(from);
                }
                if (item.To != null)
                {
                    var to = item.To.Length > 50 ? item.To.Substring(0, 50) + "..." : item.To;
                    dr["To"] = Server.HtmlEncode(to);
                }
                dt.Rows.Add(dr);
            }

            var table = new Dorlavex.Extensions.Table(dt, false)
            {
                KeyField = "ID",
                TimeZoneInfo = master.User.TimeZoneInfo,
            };
            // Empty cells show as blank text; other values are formatted in the caller's time zone
            // captured above.
            table.Columns.Single(c => c.Name == "Moment").Formatter = (row, _name) => { return row["Moment"] is DBNull ? "" : ((DateTime)row["Moment"]).ToDorlavexDateTimeString(timeZoneInfo); };
            // DBNull.ToString gives an empty string, so a null From shows as blank. Any stored
            // text longer than 50 characters gets a data-truncated tag carrying the row ID,
            // followed by its first 50 characters and "...". A value first cut to 53 characters
            // (50 + "...") is always over 50 here, so it is cut again and tagged.
            table.Columns.Single(c => c.Name == "From").Formatter = (row, _name) => {
                string fromStr = row["From"].ToString();
                if (fromStr == null || fromStr.Length <= 50)
                {
                    return fromStr;
                }
                else
                {
                    String dataTruncated = "<data-truncated data-id = " + row["ID"] + "> " + fromStr.Substring(0, 50) + "...";
                    return dataTruncated;
                }
            };
            // Same rule as the From formatter, applied to the To column.
            table.Columns.Single(c => c.Name == "To").Formatter = (row, _name) => {
                String toStr = row["To"].ToString();
                if (toStr == null || toStr.Length <= 50)
                {
                    return toStr;
                }
                else
                {
                    String dataTruncated = "<data-truncated data-id = " + row["ID"] + "> " + toStr.Substring(0, 50) + "...";
                    return dataTruncated;
                }
            };
            // ID stays the table's KeyField even though it is hidden.
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "Administrator").IsVisible = false;
            // Overrides any sort the client sent, so the newest entries always come first.
            request.SortColumn = "Moment";
            request.SortDescending = true;
            table.Columns.Single(c => c.Name == "Moment").Title = LanguageResources.Moment;
            table.Columns.Single(c => c.Name == "Administrator").Title = LanguageResources.Administrator;
            table.Columns.Single(c => c.Name == "Type").Title = LanguageResources.Type;
            table.Columns.Single(c => c.Name == "Action").Title = LanguageResources.Action;
            table.Columns.Single(c => c.Name == "Database").Title = LanguageResources.Database;
            table.Columns.Single(c => c.Name == "Field").Title = LanguageResources.Field;
            table.Columns.Single(c => c.Name == "From").Title = LanguageResources.From;
            table.Columns.Single(c => c.Name == "To").Title = LanguageResources.To;

            // Process applies the request to the built table and returns the data that is
            // serialised to JSON.
            return Json(table.Process(dt, request));
        }

        /// <summary>
        /// Deletes every audit log row for one user. Only a super user may do this
        /// (AuthoriseIsSuper). All removals are saved in one SaveChanges call. Authorisation
        /// failures come back through ExceptionResult instead of being thrown.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult PurgeAuditLog(GlobalIdentifier id)
        {
            try
            {
                AuthoriseIsSuper();

                var idInt = LookupUserId(id, GlobalIdentifierLookup);

                var user = UserContext.WithoutAuth_GetByID(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                // ToArray loads the rows before removal starts, so the set is not changed while it
                // is being enumerated.
                var logs = master.LogAudits.Where(q => q.Username == user.Username).ToArray();
                foreach (var log in logs)
                {
                    master.LogAudits.Remove(log);
                }
                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Same as PurgeAuditLog but for the query log. It uses the ordinary Authorise check, not
        /// the super-user one.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult PurgeQueryLog(GlobalIdentifier id)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(id, GlobalIdentifierLookup);

                var user = UserContext.WithoutAuth_GetByID(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                var logs = master.LogQueries.Where(q => q.Username == user.Username).ToArray();
                foreach (var log in logs)
                {
                    master.LogQueries.Remove(log);
                }
                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Sets a new password for one or more users. All checks that can reject the request run
        /// before any user is changed, and a rejection returns InvalidResult for the named field.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult ChangePassword(
            List<GlobalIdentifier> ids,
            bool autogeneratePassword,
            string newPassword,
            string confirmPassword,
            bool forceChange,
            bool emailDetails)
        {
            try
            {
                Authorise();

                var userIDs = LookupUserIds(ids, GlobalIdentifierLookup);

                // `users` is a deferred Select, so Find runs again each time it is enumerated:
                // once in the policy check and once in the update loop.
                var users = userIDs.Select(id => master.Users.Find(id.Value));
                var userIdInts = userIDs.Select(u => u.Value).ToList();

                // When enhanced SAML security is on, one SSO-authenticated user in the selection
                // rejects the whole request, and no user is changed.
                if (SystemSettings.Enhanced_Saml_Security)
                {
                    var hasSsoUser = master.Users.Any(u => u.IsSSOAuthenticated && userIdInts.Contains(u.ID));
                    if (hasSsoUser)
                    {
                        return InvalidResult("ID", "Cannot change password for SSO user while SAML is forced.");
                    }
                }

                // A typed password must be present, must match the confirmation, and must pass the
                // password policy for every selected username. If it fails the policy for any
                // single user, no one's password is set.
                if (!autogeneratePassword)
                {
                    if (String.IsNullOrWhiteSpace(newPassword)) { return InvalidResult("NewPassword", LanguageResources.NewPasswordIsRequired); }
                    if (newPassword != confirmPassword) { return InvalidResult("ConfirmPassword", LanguageResources.YourNewAndConfirmPasswordsDoNotMatch); }
                    var anyUsersPaswordInvalid = users.Any(u => !SystemSettings.IsPasswordValid(newPassword, u.Username));
                    if (anyUsersPaswordInvalid) { return InvalidResult("NewPassword", LanguageResources.PasswordDoesNotConformToThePasswordPolicy); }
                }

                // Some users are skipped without any error: Dorlavex users when Cloudy.Is is set,
                // LDAP-authenticated users, and users the caller cannot administer. The response
                // is still an empty success object.
                foreach (var user in users)
                {
                    if (Cloudy.Is && user.IsDorlavex)
                    {
                        continue;
                    }
                    if (user.IsLDAPAuthenticated) { continue; }
                    if (!master.User.CanAdminister(user)) { continue; }

                    var passwordToSet = autogeneratePassword ? master.GeneratePassword() : newPassword;

                    UserContext.SetPassword(UserId.From(user.ID), passwordToSet);

                    // Expiring the password straight after setting it makes the user choose a new
                    // one at the next sign-in.
                    if (forceChange)
                    {
                        UserContext.ExpirePassword(UserId.From(user.ID));
                    }

                    // Changes are saved per user. If a later user throws, the earlier users keep
                    // their new passwords, and the exception goes to ExceptionResult.
                    master.AddPasswordChangeLog(user);
                    master.SaveChanges();


                    if ((autogeneratePassword || emailDetails) && !String.IsNullOrWhiteSpace(user.Email))
                    {
                        SendEmailSignInDetails.Send(user, passwordToSet);
                    }
                    if (!emailDetails)
                    {
                        EmailNotification.EmailPasswordHasChanged(user.Email, String.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name, user.Language);
                    }
                }
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Deletes users and cleans up or reassigns what they own. A null list returns the message
        /// text as a normal JSON result, not as an error. master.SaveChanges is called once, after
        /// every user has been processed.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult Delete(List<GlobalIdentifier> users)
        {
            try
            {
                Authorise();

                if (users == null) { return Json(LanguageResources.NoUsersPassedToController); }

                var userIDs = LookupUserIds(users, GlobalIdentifierLookup);

                foreach (var userID in userIDs)
                {
                    var user = master.Users.Find(userID.Value);
                    // The built-in account, matched by username here, is never deleted.
                    // Neither is the caller's own account or any user the caller cannot
                    // administer.
                    if (!String.IsNullOrEmpty(user.Username) && user.Username.ToLower().Trim() == "dorlavex") { continue; }
                    // Users the caller cannot administer, and the caller's own account, are
                    // skipped without any error.
                    if (user.ID == master.User.ID || !master.User.CanAdminister(user)) { continue; }

                    // The user's sessions are deleted before any data changes are made.
                    SessionContext.DeleteAllForUser(user.ID);

                    // Remove settings
                    var settingsToRemove = master.Settings.Where(s => s.UserID == userID.Value).ToArray();
                    // Every setting row keyed to this user ID is removed.
                    foreach (var setting in settingsToRemove)
                    {
                        master.Settings.Remove(setting);
                    }

                    // Remove un-owned favourites
                    foreach (var fave in user.Favourites.ToArray())
                    {
                        // A favourite is deleted only when it has no user links, sits in no folder
                        // and belongs to no solution. A favourite with one remaining user link or
                        // a folder entry is kept.
                        if (fave.UserFavourites.Count == 0 && fave.Folders.Count == 0 && fave.Solution == null)
                        {
                            master.DeleteFavourite(fave);
                        }
                    }

                    // Remove un-owned dashboards
                    var dashboards = master.Dashboards.Where(d => d.ModifiedByID == userID.Value).ToList().ToArray();
                    // Dashboards last modified by the deleted user are marked as modified by the
                    // caller at the current UTC time, so ModifiedByID never points at the removed
                    // user.
                    foreach (var dashboard in dashboards)
                    {
                        dashboard.ModifiedByID = master.User.ID;
                        dashboard.ModifiedOn = DateTime.UtcNow;
                    }
                    // Presentations get the same ModifiedBy transfer to the caller, through the
                    // presentation context.
                    Presentations.TransferModifiedBy(userID, UserId.From(master.User.ID));

                    // An owned dashboard that is not shared, not in a folder and not in a solution
                    // is deleted. Any other owned dashboard is kept and its ModifiedBy moves to
                    // the caller.
                    var ownedDashboards = user.Dashboards.ToArray();
                    foreach (var dashboard in ownedDashboards)
                    {
                        if (dashboard.Folders.Count == 0 && dashboard.UserDashboards.Count == 0 && dashboard.Solution == null)
                        {
                            master.DeleteDashboard(dashboard, BookmarkContext);
                        }
                        else
                        {
                            dashboard.ModifiedByID = master.User.ID;
                            dashboard.ModifiedOn = DateTime.UtcNow;
                        }
                    }

                    // Remove subscriptions
                    foreach (var subscription in user.Subscribes.ToArray())
                    {
                        master.Subscribes.Remove(subscription);
                    }

                    // Remove profile if private
                    if (user.Profile != null && user.Profile.IsUserProfile)
                    {
                        // Only a user-specific profile is removed. A shared profile stays for the
                        // other users assigned to it.
                        master.Profiles.Remove(user.Profile);
                    }

                    // Remove offline saves
                    foreach (var subscription in user.Offlines.ToArray())
                    {
                        // Offline saves are removed the same way as subscriptions.
                        master.Offlines.Remove(subscription);
                    }

                    // Orphaned databases and solutions
                    var dorlavexUser = master.Users.Find(master.DorlavexID);
                    // A database owned only by this user gets the Dorlavex user added as a
                    // co-owner, so it keeps at least one owner. A database with two or more owners
                    // is left as it is.
                    foreach (var database in user.OwnedDatabases)
                    {
                        if (database.Owners.Count() == 1)
                        {
                            // database will orphan if user is deleted.
                            // reparent to Dorlavex
                            database.Owners.Add(dorlavexUser);
                        }
                    }
                    // Every solution of the deleted user moves to the Dorlavex user, whatever its
                    // other ownership.
                    foreach (var solution in user.Solutions)
                    {
                        solution.ChangeOwnershipTo(dorlavexUser); // if this is called in a loop, it will be expensive
                    }

                    AppContext.Master.Sources.CleanUpSourcesOfRemovedUser(user.ID);
                    // If the deleted user is the system's default user template, that setting is
                    // cleared. The null check comes first, so Username.From is never given a null
                    // template name.
                    if (user.IsTemplate
                        && AppContext.Master.SystemSettingsRepository.DefaultUserTemplate != null
                        && Username.From(user.Username) == Username.From(AppContext.Master.SystemSettingsRepository.DefaultUserTemplate))
                    {
                        AppContext.Master.SystemSettingsRepository.DefaultUserTemplate = null;
                    }

                    // The user is removed first and the deletion is then logged with the removed
                    // entity.
                    master.Users.Remove(user);
                    master.AddUserDeletedLog(user);

                    // When CRM is enabled, the user's CRM entities go to the Dorlavex user's ID
                    // through a CRM context that is opened and disposed for each deleted user.
                    if (LicenceSettings.IsCRMEnabled)
                    {
                        using (var crm = AppContext.GetCRMContextWithNoInitialAuth())
                        {
                            crm.TransferEntitiesFromDeletedUserToCurrentUserOrSuperUser(userID.Value, AppContext.Master.Users.GetDorlavexUser().ID);
                        }
                    }
                }

                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Emails sign-in details, with no password, to each selected user who has an email address
        /// and can be administered. There is no try/catch here, so exceptions leave the action.
        /// Each user's log entry is saved straight after that user's email.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult EmailDetails(List<GlobalIdentifier> userIDs)
        {
            Authorise();

            // email all users details for provided
            var resolvedUserIds = LookupUserIds(userIDs, GlobalIdentifierLookup);

            foreach (var userID in resolvedUserIds)
            {
                var user = UserContext.WithoutAuth_GetByID(userID.Value);
                if (master.User.CanAdminister(user) && !String.IsNullOrWhiteSpace(user.Email))
                {
                    SendEmailSignInDetails.Send(user, null);

                    master.AddEmailDetailsLog(user, master.User);
                    master.SaveChanges();
                }
            }
            return Json(new { });
        }

        /// <summary>
        /// Forces a password change at the next sign-in for each selected user. Dorlavex users,
        /// LDAP users and users the caller cannot administer are skipped, and all log entries are
        /// saved together.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult ExpirePassword(List<GlobalIdentifier> users)
        {
            try
            {
                Authorise();

                if (users == null) { return Json(LanguageResources.NoUsersPassedToController); }

                var userIDs = LookupUserIds(users, GlobalIdentifierLookup);

                foreach (var userID in userIDs)
                {
                    var user = master.Users.Find(userID.Value);
                    if (user.IsDorlavex || user.IsLDAPAuthenticated) { continue; }
                    if (!master.User.CanAdminister(user)) { continue; }

                    UserContext.ExpirePassword(UserId.From(user.ID)); // forces user to change password.
                    master.AddPasswordExpiredLog(user, master.User);
                }

                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Locks the selected accounts and ends their sessions.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult LockAccount(List<GlobalIdentifier> users)
        {
            try
            {
                Authorise();

                if (users == null) { return Json(LanguageResources.NoUsersPassedToController); }

                var userIDs = LookupUserIds(users, GlobalIdentifierLookup);
                var userIdInts = userIDs.Select(u => u.Value).ToList();

                // The ID filter and the exclusion of the "dorlavex" username run in the store.
                // AsEnumerable then moves the CanAdminister check into memory, because that check
                // is a .NET method call.
                var usersToLock = master.Users
                    .Where(u => userIdInts.Contains(u.ID) && u.Username.Trim().ToLower() != "dorlavex")
                    .AsEnumerable()
                    .Where(u => master.User.CanAdminister(u)).ToList();
                foreach (var u in usersToLock)
                {
                    u.IsLocked = true;
                }

                // This passes the full original ID list, not the filtered one, and ForceSignOut
                // applies its own filters. Its exceptions are caught inside it and its JsonResult
                // is discarded, so a sign-out failure still lets the lock flags be saved below.
                ForceSignOut(users);

                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Ends all sessions for the selected users and returns how many sessions were ended.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult ForceSignOut(IEnumerable<GlobalIdentifier> userIDs)
        {
            try
            {
                Authorise();

                // Both checks throw inside the try, so the client gets ExceptionResult rather than
                // an unhandled error.
                if (!Request.IsAuthenticated) { throw new Exception(LanguageResources.YouAreNotAuthorised); }
                if (userIDs == null) { throw new Exception(LanguageResources.NoUsersPassedToController); }

                // This is a deferred Select of integer IDs; the Contains below uses it inside the
                // store query.
                var rawUserIDs = LookupUserIds(userIDs, GlobalIdentifierLookup).Select(userID => userID.Value);

                // Super users and partner users are filtered out in the store. The per-user
                // administration check then runs in memory, using UserAuthoriser rather than
                // master.User.
                var users = UserQueryable
                    .Where(user => rawUserIDs.Contains(user.ID))
                    .Where(EFUser.IsNotSuperUserOrPartnerUserLinq())
                    .AsEnumerable()
                    .Where(user => UserAuthoriser.CurrentUserCanAdministerUser(UserId.From(user.ID)))
                    .ToList();

                var endedSessionCount = SessionContext.EndAllForUsers(users);

                return Json(new
                {
                    endedSessionCount = endedSessionCount,
                });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Builds the edit view for an existing user, or for a new one when no id is given. The id
        /// is resolved against GlobalIdentifierLookup and Request.Path before Authorise runs.
        /// </summary>
        public ActionResult Index(GlobalIdentifier? id)
        {
            var idInt = id.HasValue ? id.Value.ToId<UserId>(GlobalIdentifierLookup, Request.Path) : (int?)null;

            Authorise();

            var viewModel = new UserAdministrationViewModel();

            // Load User
            var isNew = false;
            var user = (User)null;
            if (idInt.HasValue) 
            {
                user = master.Users.Find(idInt.Value);
            } 
            else
            {
                // A new user starts with an empty username. A caller without "AllUsers" rights
                // gets their own group, territory and team copied onto it.
                user = new User { Username = "" };
                if (!master.User.CanAdminister("AllUsers"))
                {
                    user.GroupName = master.User.GroupName;
                    user.Territory = master.User.Territory;
                    user.Team = master.User.Team;
                }
                isNew = true;
            }

            viewModel.User = user;
            // A new user gets GlobalIdentifier.None because it has no stored ID yet.
            viewModel.GlobalUserId = idInt.HasValue ? idInt.Value.ToGlobalId<UserId>(GlobalIdentifierLookup) : GlobalIdentifier.None;

            // Only a super user may open the "dorlavex" account or a user with a Partner licence.
            // A new user has username "", so it passes the first check.
            if (!AuthorisationRequestor.IsSuperUser() && user.Username.ToLower().Trim() == "dorlavex")
            {
                throw new Exception(LanguageResources.YouAreNotAuthorisedToViewThisUser);
            }

            if (!AuthorisationRequestor.IsSuperUser() && user.DorlavexLicence == "Partner")
            {
                throw new Exception(LanguageResources.YouAreNotAuthorisedToViewThisUser);
            }

            if (!master.User.CanAdminister(user))
            {
                throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser);
            }

            viewModel.AvailableFullLicences = LicenceSettings.GetAvailableFullLicencesCount();
            viewModel.AvailableViewerLicences = LicenceSettings.GetAvailableViewerLicencesCount();
            viewModel.AvailableCRMLicences = LicenceSettings.GetAvailableCRMLicencesCount();
            viewModel.AvailableRebatesLicences = LicenceSettings.GetAvailableRebatesLicencesCount();

            // CRM restrictions appear only when CRM is licensed, the user holds a CRM licence, and
            // the caller can administer DorlavexCRM.
            viewModel.IsCRMRestrictionAvailable = LicenceSettings.IsCRMEnabled && user.CRMLicence && master.User.CanAdminister("DorlavexCRM");

            viewModel.ShowPartnerLicenceType = new CanPartnerUserLicenceBeSeen(AuthorisationRequestor, AppContext.Master).PartnerLicenceTypeAvaliable(isNew);

            viewModel.IsCRMEnabled = LicenceSettings.IsCRMEnabled;
            viewModel.IsRebatesEnabled = LicenceSettings.IsRebatesEnabled;
            
            // Only shared profiles are offered. Restricted names are worked out for every shared
            // profile except the user's current one. For example, shared profiles 1, 2 and 3 for a
            // user on profile 2 give restriction names for 1 and 3 only.
            if (AuthorisationRequestor.CanAdminister("UsersProfiles"))
            {
                var profiles = master.Profiles.Where(p => !p.IsUserProfile).ToList();

                var restrictedProfiles = user?.ProfileID != null
                    ? profiles.Where(profile => profile.ID != user.ProfileID)
                    : profiles;

                viewModel.RestrictedProfileNames = UserControllerHelpers.GetRestrictedProfileNames.ForProfilesAndUsersAuthoriser(restrictedProfiles, UserAuthoriser);
                viewModel.CanAdministerUsersProfiles = true;
                viewModel.Profiles = profiles;
                viewModel.CanAdministerProfiles = AuthorisationRequestor.CanAdminister("Profiles");
            }
            viewModel.CanAdministerUsersDatabaseAccess = AuthorisationRequestor.CanAdminister("UsersDatabaseAccess");
            viewModel.CanAdministerFavourites = AuthorisationRequestor.CanAdminister("Favourites");
            viewModel.CanAdministerDashboards = AuthorisationRequestor.CanAdminister("Dashboards");
            viewModel.CanAdministerAllUsers = AuthorisationRequestor.CanAdminister("AllUsers");

            // User specific profiles affect what child settings they can change.
            var restrictedSettings = UserAuthoriser.GetRestrictedProfileSettings();
            if (user != null && user.Profile != null && user.Profile.IsUserProfile)
            {
                // A restricted setting stays on the list unless the user's private profile sets it
                // to true. For example, restricted [A, B] with profile settings {A: true, B:
                // false} gives [B].
                restrictedSettings = restrictedSettings
                    .Where(restrictedProfileSetting => user.Profile.Settings.ContainsKey(restrictedProfileSetting) ? !user.Profile.Settings[restrictedProfileSetting] : true)
                    .ToList();
            }
            // Serialised to JSON so the view can hand the list straight to client script.
            viewModel.RestrictedProfileSettingsJSON = JsonConvert.SerializeObject(restrictedSettings); ;

            // Sync warnings apply only to existing, non-template users, and only when SSO user
            // sync is on.
            viewModel.ShowSSOSyncWarnings = AppContext.Master.SystemSettingsRepository.SyncSSOUsersEnabled && !isNew && !user.IsTemplate;
            viewModel.IDPDisplayName = AppContext.Master.SystemSettingsRepository.SAML_IDP_Display_Name ?? "IDP name unavailable";
            // Password reset is hidden for an SSO user under enhanced SAML security, and for an
            // LDAP user while LDAP is enabled.
            viewModel.AllowResetPassword = !((SystemSettings.Enhanced_Saml_Security && user.IsSSOAuthenticated) ||
                (user.IsLDAPAuthenticated && master.IsLDAP));
            viewModel.SAMLEnabled = SystemSettings.SAML_Enabled;

            return View("Index", viewModel);
        }

        /// <summary>
        /// Returns summary rows for the selected users that the caller can administer, sorted by
        /// display name. Name falls back to the trimmed Username when it is blank. ID is the
        /// lookup's global ID string, separate from the entity's GlobalID Guid.
        /// </summary>
        [HttpPost]
        public JsonResult Many(List<GlobalIdentifier> ids)
        {
            try
            {
                Authorise();

                var userIDs = LookupUserIds(ids, GlobalIdentifierLookup);
                var users = userIDs.Select(uid => UserContext.GetEntityByID(uid.Value));

                var viewModelUsers = new List<ManyUserModel>();

                foreach (var user in users)
                {
                    if (!master.User.CanAdminister(user)) { continue; }
                    viewModelUsers.Add(new ManyUserModel
                    {
                        ID = GlobalIdentifierLookup.ToGlobalId<UserId>(user.ID),
                        GlobalID = user.GlobalID,
                        Name = String.IsNullOrWhiteSpace(user.Name) ? user.Username.Trim() : user.Name,
                        Username = user.Username.Trim(),
                        Email = user.Email,
                        DorlavexLicence = user.DorlavexLicence,
                        CRMLicence = user.CRMLicence,
                        RebatesLicence = user.RebatesLicence
                    });
                }

                return Json(new { users = viewModelUsers.OrderBy(um => um.Name) }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Sets, changes or clears a user's default period for one database; the user-database
        /// pairing holds both that period and the database's sequence number.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult UserDefaultPeriod(int periodID, int databaseID, GlobalIdentifier userID)
        {
            try
            {
                Authorise();

                var userIDInt = LookupUserId(userID, GlobalIdentifierLookup);
                var user = master.Users.Find(userIDInt.Value);
                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }
                var database = master.Databases.Find(databaseID);

                var userDatabase = user.UserDatabases.FirstOrDefault(ud => ud.DatabaseID == database.ID);

                // When clearing, if the user has no pairing for this database, userDatabase is
                // null, and the exception raised when it is used is returned through
                // ExceptionResult.
                if (periodID == 0) // Clear period - this is the same as remove the UserDatabase record
                {
                    var seqRemove = userDatabase.Sequence;
                    master.UserDatabases.Remove(userDatabase);
                    master.AddAuditLog("USER DATABASE", "REMOVED", user, master.Databases.Find(databaseID));

                    // Pairings after the removed one move up by one. For example, sequences 1, 2,
                    // 3 with 2 removed become 1, 2. Pairings with a null or zero sequence are
                    // given the current maximum plus one.
                    foreach (var item in user.UserDatabases)
                    {
                        if (item.Sequence == null || item.Sequence == 0)
                        {
                            item.Sequence = user.UserDatabases.Max(udb => udb.Sequence) + 1;
                        }
                        else if (item.Sequence > seqRemove)
                        {
                            item.Sequence = item.Sequence - 1;
                        }
                    }
                }
                else // Update UserDatabase
                {
                    // A new pairing goes last. Max over nullable sequences is null when none is
                    // set, which gives 1. For example, existing sequences 1 and 3 give 4.
                    if (userDatabase == null) // New user database pairing
                    {
                        userDatabase = new UserDatabase
                        {
                            UserID = userIDInt.Value,
                            DatabaseID = databaseID,
                            DefaultPeriodID = periodID,
                            Split = ""
                        };
                        if (user.UserDatabases.Max(udb => udb.Sequence) == null) { userDatabase.Sequence = 1; }
                        else { userDatabase.Sequence = user.UserDatabases.Max(udb => udb.Sequence) + 1; }

                        user.UserDatabases.Add(userDatabase);

                        master.AddAuditLog("USER DATABASE", "ADDED", user, master.Databases.Find(databaseID));
                    }
                    else // Update existing user database pairing
                    {
                        // An existing pairing only has its period changed; its sequence and split
                        // stay as they are.
                        userDatabase.DefaultPeriodID = periodID;
                    }
                }
                
                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Builds the grid of every database with this user's period selector and restriction icon.
        /// It lists all databases, not only those paired with the user.
        /// </summary>
        [HttpPost]
        public JsonResult DatabasesGrid(GlobalIdentifier userID)
        {
            Authorise();

            var userIDInt = LookupUserId(userID, GlobalIdentifierLookup);
            var user = master.Users.Find(userIDInt.Value);
            if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

            DataTable dt = new DataTable();

            dt.Columns.Add("ID", typeof(Int32));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Display Name", typeof(string));
            dt.Columns.Add("Database ID", typeof(Int32));
            dt.Columns.Add("Restriction and Period", typeof(string));

            dt.Columns.Add("Sequence", typeof(int));
            dt.Columns.Add("Is Available", typeof(bool));

            // Readiness data is prepared before the loop, which calls DatabaseIsReady once per
            // database.
            master.ReadyDatabaseIDs();
            foreach (var database in master.Databases)
            {
                DataRow dr = dt.NewRow();
                dr["ID"] = database.ID;
                dr["Name"] = database.Name;
                dr["Display Name"] = database.DisplayName;
                dr["Database ID"] = database.ID;
                var userDatabase = user.UserDatabases.FirstOrDefault(udb => udb.DatabaseID == database.ID);
                // A database with no pairing, or a pairing with a null or zero sequence, gets 99,
                // so it sorts after ordered ones. For example, paired 1 and 2 come before all
                // unpaired rows.
                dr["Sequence"] = (userDatabase == null || userDatabase.Sequence == null || userDatabase.Sequence == 0) ? 99 : userDatabase.Sequence;
                dr["Is Available"] = master.DatabaseIsReady(database);
                dt.Rows.Add(dr);
            }

            var table = new Dorlavex.Extensions.Table(dt, false)
            {
                KeyField = "ID",
            };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            // Unavailable databases get the localised "(Unavailable)" suffix, and the whole name
            // is HTML-encoded.
            table.Columns.Single(c => c.Name == "Name").Formatter = (row, name) =>
            {
                string res = (string)row["Name"];
                if (!(bool)row["Is Available"])
                {
                    res = (string)row["Name"] + " (" + LanguageResources.Unavailable + ")";
                }
                return HttpUtility.HtmlEncode(res);
            };
            table.Columns.Single(c => c.Name == "Sequence").IsVisible = false;
            table.Columns.Single(c => c.Name == "Is Available").IsVisible = false;

            // The grid always sorts on Sequence; nothing is taken from the client request.
            var request = new Request { SortColumn = "Sequence" };
            // Rows for databases that are not ready get the "error" CSS class.
            table.RowCss = row => { return (bool)row["Is Available"] ? "" : "error"; };
            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Name;
            table.Columns.Single(c => c.Name == "Display Name").Title = LanguageResources.DisplayName;
            table.Columns.Single(c => c.Name == "Database ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "Restriction and Period").Title = LanguageResources.RestrictionAndPeriod;
            table.Columns.Single(c => c.Name == "Sequence").Title = LanguageResources.Sequence;
            table.Columns.Single(c => c.Name == "Is Available").Title = LanguageResources.IsAvailable;
            // Builds HTML for each row: a period select and a restriction icon. The database is
            // looked up again from the hidden "Database ID" column.
            table.Columns.Single(c => c.Name == "Restriction and Period").Formatter = (row, _) =>
            {
                var database = master.Databases.Find(row["Database ID"]);

                var userDatabase = user.UserDatabases.SingleOrDefault(ud => ud.DatabaseID == database.ID);

                var defaultPeriodId = userDatabase?.DefaultPeriodID ?? 0;
                var isSplit = userDatabase != null && !String.IsNullOrWhiteSpace(userDatabase.Split);

                var name = user.Name != null ? user.Name.Trim() : user.Username.Trim();
                var defaultDatesHtml = "";
                // Only periods defined for the database and not tied to a user (UserID null) are
                // offered. Option 0 is the blank "no period" choice, and it adds the noAccess
                // class when selected.
                var definedPeriods = master.DefinedPeriods.Where(dp => dp.DatabaseID == database.ID && dp.UserID == null);
                foreach (var definedPeriod in definedPeriods)
                {
                    defaultDatesHtml += $"<option value = '{definedPeriod.ID}' {(definedPeriod.ID == defaultPeriodId ? "selected='selected'" : "")}>{definedPeriod.Name.HtmlEncode()}</option>";
                }

                var defaultHtml = $"<select class='form-control {(defaultPeriodId == 0 ? "noAccess" : "")}' data-period data-database='{database.ID}'>"
                    + $"<option value = 0 {(defaultPeriodId == 0 ? "selected='selected'" : "")}></option>{defaultDatesHtml}</select>";

                var databaseIsReady = master.DatabaseIsReady(database);

                // Split
                var splitClasses = "";
                // Icon classes, traced: no split → "icolight ", plus "nolink " when no period is
                // set. Split on a ready database → "blue ". Any database that is not ready also
                // gets "data-unavailable ". For example, a split on a database that is not ready
                // gives "data-unavailable " alone.
                if (!isSplit)
                {
                    splitClasses += "icolight ";
                    if (defaultPeriodId == 0) { splitClasses += "nolink "; }
                }
                else if (databaseIsReady)
                {
                    splitClasses += "blue ";
                }

                if (!databaseIsReady)
                {
                    splitClasses += "data-unavailable ";
                }

                // Display name and user name are HTML-encoded before they go into the data
                // attributes. The name uses user.Name when it is not null, otherwise the Username.
                return $"<div class='form-group col-lg-4 col-md-8'>"
                    + $"<i data-split data-database='{database.ID}' data-databasename='{database.DisplayName.Trim().HtmlEncode()}' data-user='{userID}' data-username='{name.HtmlEncode()}' class='ico-lock {splitClasses}'></i>"
                    + $"    {defaultHtml}"
                    + "</div>";
            };

            return Json(table.Process(dt, request));
        }

        /// <summary>
        /// Moves a database one place later in the user's order by swapping sequence numbers with
        /// its neighbour. A database with no pairing gets InvalidResult, and one already at the
        /// maximum sequence is left alone.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult DemoteDatabaseSequence(int databaseID, GlobalIdentifier userID)
        {
            try
            {
                Authorise();
                var userIDInt = LookupUserId(userID, GlobalIdentifierLookup);
                var user = master.Users.Find(userIDInt.Value);
                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }
                var database = master.Databases.Find(databaseID);
                var userDatabase = user.UserDatabases.FirstOrDefault(ud => ud.DatabaseID == database.ID);
                if (userDatabase == null) { return InvalidResult("message", LanguageResources.NoDefaultPeriodSet); }

                // if already last sequence, just return
                if (userDatabase.Sequence == user.UserDatabases.Max(udb => udb.Sequence))
                {
                    return Json(new { });
                }

                // If sequence is 0
                if (userDatabase.Sequence == 0)
                {
                    // If not exist a max sequence
                    if (user.UserDatabases.Max(udb => udb.Sequence) == null)
                    {
                        // No other pairing has a sequence, so this one becomes 1 and the action
                        // ends without the swap below.
                        userDatabase.Sequence = 1;
                        master.SaveChanges();
                        return Json(new { });
                    }
                    else
                    {
                        userDatabase.Sequence = user.UserDatabases.Max(udb => udb.Sequence) + 1;
                    }
                }
                // Swap trace: with {A:1, B:2, C:3}, demoting A gives A=2. B matches 2, so B
                // becomes 1, giving B1, A2, C3. Other pairings with a null or zero sequence are
                // first given the current maximum plus one.
                userDatabase.Sequence = userDatabase.Sequence + 1;
                foreach (var item in user.UserDatabases)
                {
                    if (item.DatabaseID != userDatabase.DatabaseID)
                    {
                        if (item.Sequence == null || item.Sequence == 0)
                        {
                            item.Sequence = user.UserDatabases.Max(udb => udb.Sequence) + 1;
                        }

                        if (userDatabase.Sequence == item.Sequence)
                        {
                            item.Sequence = item.Sequence - 1;
                        }
                    }
                   
                }
            
                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Moves a database one place earlier. It mirrors DemoteDatabaseSequence, but the no-op
        /// case is sequence 1, not the maximum.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult PromoteDatabaseSequence(int databaseID, GlobalIdentifier userID)
        {
            try
            {
                Authorise();
                var userIDInt = LookupUserId(userID, GlobalIdentifierLookup);
                var user = master.Users.Find(userIDInt.Value);
                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }
                var database = master.Databases.Find(databaseID);
                var userDatabase = user.UserDatabases.FirstOrDefault(ud => ud.DatabaseID == database.ID);
                if (userDatabase == null) { return InvalidResult("message", LanguageResources.NoDefaultPeriodSet); }

                // if already first sequence, just return
                if (userDatabase.Sequence == 1)
                {
                    return Json(new { });
                }

                if (userDatabase.Sequence == 0)
                {
                    // If not exist a max sequence
                    if (user.UserDatabases.Max(udb => udb.Sequence) == null)
                    {
                        userDatabase.Sequence = 1;
                        master.SaveChanges();
                        return Json(new { });
                    }
                    else
                    {
                        userDatabase.Sequence = user.UserDatabases.Max(udb => udb.Sequence) + 1;
                    }
                }
                // Swap trace: with {A:1, B:2, C:3}, promoting C gives C=2. B matches 2, so B
                // becomes 3, giving A1, C2, B3.
                userDatabase.Sequence = userDatabase.Sequence - 1;
                foreach (var item in user.UserDatabases)
                {
                    if (item.DatabaseID != userDatabase.DatabaseID)
                    {
                        if (item.Sequence == null || item.Sequence == 0)
                        {
                            item.Sequence = user.UserDatabases.Max(udb => udb.Sequence) + 1;
                        }

                        if (userDatabase.Sequence == item.Sequence)
                        {
                            item.Sequence = item.Sequence + 1;
                        }
                    }
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Deletes the given favourite IDs for the target user through the favourite context, then
        /// saves once.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult FavouriteDelete(List<int> favourites, GlobalIdentifier userID)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(userID, GlobalIdentifierLookup);

                var user = UserContext.WithoutAuth_GetByID(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                foreach (var favourite in favourites)
                {
                    Favourites.Delete(favourite, true, user.ID);
                }

                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Lists the target user's favourites. The optional filters are ANDed: subscribed by the
        /// user, owned by the user, and on one database.
        /// </summary>
        [HttpPost]
        public JsonResult FavouriteGrid(Request request, GlobalIdentifier userID, bool? isSubscribedFilter, bool? isOwnerFilter,int? databaseID)
        {
            Authorise();

            var userIDInt = LookupUserId(userID, GlobalIdentifierLookup);

            var user = master.Users.Find(userIDInt.Value);

            if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

            var dt = new DataTable();

            dt.Columns.Add("ID", typeof(Int32));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Database", typeof(string));
            dt.Columns.Add("Group", typeof(string));
            dt.Columns.Add("SubscriptionID", typeof(int));
            dt.Columns.Add("Subscription", typeof(string));
            dt.Columns.Add("Owner", typeof(string));
            dt.Columns.Add("Solution", typeof(string));

            var faves = user.AllFavourites;

            // GetValueOrDefault treats a missing flag as false, so that filter is skipped.
            if (isSubscribedFilter.GetValueOrDefault())
            {
                faves = faves.Where(f => f.Subscribes.Select(s => s.UserID).Contains(userIDInt.Value));
            }

            if (isOwnerFilter.GetValueOrDefault())
            {
                faves = faves.Where(f => f.OwnerID == userIDInt.Value);
            }

            if (databaseID.HasValue)
            {
                faves = faves.Where(f => f.DatabaseID == databaseID.Value);
            }


            foreach (var fave in faves)
            {
                // Authorisation is checked for the target user, not the caller, so the grid shows
                // what that user can see.
                if (!fave.IsAuthorised(user)) { continue; }
                var subscription = fave.Subscribes.FirstOrDefault(s => s.UserID == userIDInt.Value);

                DataRow dr = dt.NewRow();

                dr["ID"] = fave.ID;
                dr["Name"] = fave.Name;
                dr["Description"] = fave.QueryXml.Fave.Notes;
                dr["Database"] = fave.Database.DisplayName;
                dr["Group"] = string.Join(", ", fave.Groups(user).ToArray());
                if (subscription != null) { dr["SubscriptionID"] = subscription.ID; }
                dr["Owner"] = fave.Owner?.Name;
                dr["Solution"] = fave.Solution?.Name;

                dt.Rows.Add(dr);
            }

            // Name is the default sort, used only when the client sent no sort column.
            if (String.IsNullOrEmpty(request.SortColumn)) { request.SortColumn = "Name"; }

            var table = new Dorlavex.Extensions.Table(dt, false)
            {
                KeyField = "ID",
            };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "SubscriptionID").IsVisible = false;
            // Reloads the favourite by ID for each row. It renders a plain subscribe icon when the
            // user has no subscription, or a subscribed icon with the frequency text and type. The
            // alert and finance flags are lower-cased to "true" or "false" for the data
            // attributes.
            table.Columns.Single(c => c.Name == "Subscription").Formatter = (row, _name) =>
            {
                int favouriteID = int.Parse(row["ID"].ToString());
                Favourite favourite = master.Favourites.Single(f => f.ID == favouriteID);

                string isAlert = favourite.QueryXml.IsAlert().ToString().ToLower();
                string isFinancialModeQuery = favourite.QueryXml.View.IsFinance().ToString().ToLower();

                if (row["SubscriptionID"] == DBNull.Value)
                {
                    return $"<i class='ico-subscribe option' title='{LanguageResources.Subscribe}' data-name='{HttpUtility.HtmlEncode(favourite.Name)}' data-user-id='{userID}' data-favourite-id='{favouriteID}' data-is-alert='{isAlert}' data-is-financial-mode-query='{isFinancialModeQuery}'></i>";
                }
                var subscription = master.Subscribes.Find(row["SubscriptionID"]);
                var schedule = subscription.Schedule;
                var frequencyText = SubscriptionFrequencyShortTextGenerator.Generate(subscription);

                return $"<i class='ico-subscribe option subscribed' data-subscribe-id='{subscription.ID}' title='{LanguageResources.Subscribe}' data-name='{HttpUtility.HtmlEncode(subscription.Favourite.Name)}' data-user-id='{userID}' data-favourite-id='{subscription.FavouriteID}' data-is-alert='{isAlert}' data-is-financial-mode-query='{isFinancialModeQuery}'></i> {frequencyText} ({subscription.Type})";
            };
            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Name;
            table.Columns.Single(c => c.Name == "Description").Title = LanguageResources.Description;
            table.Columns.Single(c => c.Name == "Database").Title = LanguageResources.Database;
            table.Columns.Single(c => c.Name == "Group").Title = LanguageResources.Group;
            table.Columns.Single(c => c.Name == "Owner").Title = LanguageResources.Owner;
            table.Columns.Single(c => c.Name == "Solution").Title = LanguageResources.Solution;

            return Json(table.Process(dt, request));
        }

        /// <summary>
        /// Deletes each listed dashboard for the target user through master.DeleteDashboardForUser,
        /// then saves once. An exception partway through skips that save and goes to
        /// ExceptionResult.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult DashboardDelete(List<int> dashboards, GlobalIdentifier userID)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(userID, GlobalIdentifierLookup);

                var user = UserContext.WithoutAuth_GetByID(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                foreach (var dashboardID in dashboards)
                {
                    var dashboard = master.Dashboards.Find(dashboardID);
                    master.DeleteDashboardForUser(dashboard, user, BookmarkContext);
                }

                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Lists the target user's dashboards that the user is authorised to see, sorted by Name
        /// unless the client asked for another column.
        /// </summary>
        [HttpPost]
        public JsonResult DashboardGrid(Request request, GlobalIdentifier userID)
        {
            Authorise();

            var idInt = LookupUserId(userID, GlobalIdentifierLookup);

            var user = master.Users.Find(idInt.Value);

            if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

            var dt = new DataTable();

            dt.Columns.Add("ID", typeof(Int32));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("Owner", typeof(string));
            dt.Columns.Add("Solution", typeof(string));

            foreach (var dashboard in user.Dashboards)
            {
                if (!dashboard.IsAuthorised(user)) { continue; }
                DataRow dr = dt.NewRow();
                dr["ID"] = dashboard.ID;
                dr["Name"] = dashboard.Name;
                dr["Description"] = dashboard.Description;
                dr["Owner"] = dashboard.Owner?.Name;
                dr["Solution"] = dashboard.Solution?.Name;

                dt.Rows.Add(dr);
            }

            if (String.IsNullOrEmpty(request.SortColumn)) { request.SortColumn = "Name"; }

            var table = new Dorlavex.Extensions.Table(dt, false)
            {
                KeyField = "ID",
            };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Name;
            table.Columns.Single(c => c.Name == "Description").Title = LanguageResources.Description;
            table.Columns.Single(c => c.Name == "Owner").Title = LanguageResources.Owner;
            table.Columns.Single(c => c.Name == "Solution").Title = LanguageResources.Solution;

            return Json(table.Process(dt, request));
        }

        /// <summary>
        /// Query log grid for one user, built like AuditGrid. It matches the trimmed username and
        /// always sorts newest first.
        /// </summary>
        [HttpPost]
        public JsonResult QueryLogGrid(Request request, GlobalIdentifier ID)
        {
            Authorise();

            var idInt = LookupUserId(ID, GlobalIdentifierLookup);
            var timeZoneInfo = master.User.TimeZoneInfo;

            var user = UserContext.WithoutAuth_GetByID(idInt.Value);

            if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

            DataTable dt = new DataTable();

            dt.Columns.Add("ID", typeof(Int32));
            dt.Columns.Add("Moment", typeof(DateTime));
            dt.Columns.Add("Type", typeof(string));
            dt.Columns.Add("Database", typeof(string));
            dt.Columns.Add("Mode", typeof(string));
            dt.Columns.Add("Dimension", typeof(string));
            dt.Columns.Add("Selections", typeof(string));
            dt.Columns.Add("Period", typeof(string));

            var logs = master.LogQueries.Where(q => q.Username == user.Username.Trim()).ToArray();
            foreach (var item in logs)
            {
                DataRow dr = dt.NewRow();

                dr["ID"] = item.ID;
                dr["Moment"] = item.Moment;
                dr["Type"] = item.Type;
                dr["Database"] = item.DatabaseName;
                dr["Mode"] = item.Mode;
                dr["Dimension"] = item.Dimension;
                // Selections longer than 100 characters are cut to their first 50 plus "..."
                // before HTML encoding. A 120-character value becomes 53 characters, while a
                // 90-character value is kept whole.
                if (item.Selections != null)
                {
                    var selections = item.Selections.Length > 100 ? item.Selections.Substring(0, 50) + "..." : item.Selections;
                    dr["Selections"] = Server.HtmlEncode(selections);
                }
                dr["Period"] = item.Period;


                dt.Rows.Add(dr);
            }

            var table = new Dorlavex.Extensions.Table(dt, false)
            {
                KeyField = "ID",
                TimeZoneInfo = master.User.TimeZoneInfo,
            };
            table.Columns.Single(c => c.Name == "Moment").Formatter = (row, _name) => { return row["Moment"] is DBNull ? "" : ((DateTime)row["Moment"]).ToDorlavexDateTimeString(timeZoneInfo); };
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            request.SortColumn = "Moment";
            request.SortDescending = true;
            table.Columns.Single(c => c.Name == "Moment").Title = LanguageResources.Moment;
            table.Columns.Single(c => c.Name == "Type").Title = LanguageResources.Type;
            table.Columns.Single(c => c.Name == "Database").Title = LanguageResources.Database;
            table.Columns.Single(c => c.Name == "Mode").Title = LanguageResources.Mode;
            table.Columns.Single(c => c.Name == "Dimension").Title = LanguageResources.Dimension;

            return Json(table.Process(dt, request));
        }

        /// <summary>
        /// Returns daily activity counts per database for the chart, over a window that defaults to
        /// 28 days. It is a GET and uses AllowGet.
        /// </summary>
        [HttpGet]
        public JsonResult UsageChart(GlobalIdentifier userID, int databaseID, int period)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(userID, GlobalIdentifierLookup);
                // Eager-loads the databases and activity logs so the loops below do not query per
                // item.
                var user = master
                    .Users.Include("UserDatabases.Database").Include("LogActivities")
                    .SingleOrDefault(u => u.ID == idInt.Value);
                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                if (period == 0) { period = 28; }
                var dbNameMap = new Dictionary<int, string>();
                var dates = new List<string>();

                // Dates run from days = period - 1 down to 0, each shifted by -days + 1 from today
                // in UTC. For example, period 3 gives yesterday, today and tomorrow.
                for (int days = period - 1; days >= 0; days--)
                {
                    dates.Add(DateTime.UtcNow.Date.AddDays(-days + 1).ToString("yyyy-MM-dd"));
                }

                // A specific databaseID yields a series only if the user is paired with that
                // database. Otherwise the result is empty.
                if (databaseID != 0)
                {
                    foreach (var item in user.UserDatabases.Where(d => d.DatabaseID == databaseID))
                    {
                        dbNameMap.Add(item.DatabaseID, item.Database.DisplayName);
                    }
                }
                else
                {
                    foreach (var item in user.UserDatabases)
                    {
                        // Duplicate display names are told apart by adding the ID to later
                        // entries. For example, two "Sales" databases with IDs 4 and 9 become
                        // "Sales" and "Sales (9)".
                        if (dbNameMap.ContainsValue(master.Databases.Find(item.DatabaseID).DisplayName))
                        {
                            dbNameMap.Add(item.DatabaseID, $"{item.Database.DisplayName} ({item.DatabaseID})");
                            continue;
                        }
                        dbNameMap.Add(item.DatabaseID, item.Database.DisplayName);
                    }
                }

                var list = new List<object>();

                foreach (var db in dbNameMap)
                {
                    foreach (var day in dates)
                    {
                        // Days with no activity row get a count of 0. More than one matching row
                        // for the same day and database makes SingleOrDefault throw, which comes
                        // back through ExceptionResult.
                        var item = user.LogActivities.SingleOrDefault(l => l.Date.ToString("yyyy-MM-dd") == day && l.DatabaseID == db.Key && l.Count != null);
                        int count = 0;

                        if (item != null)
                        {
                            count = item.Count.Value;
                        }

                        list.Add(new { label = day, series = db.Value, value = count, formattedValue = count.ToString(), tooltip = LanguageResources.Count });
                    }
                }

                return Json(new { records = list }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Removes a user's restriction on one database, and the external links on that user's
        /// dashboards and favourites for it, inside one transaction.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult SplitDelete(GlobalIdentifier userID, int databaseID)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(userID, GlobalIdentifierLookup);

                var user = UserContext.WithoutAuth_GetByID(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                using (var transaction = master.Database.BeginTransaction())
                {
                    var userDatabase = master.UserDatabases.SingleOrDefault(ud => ud.UserID == idInt.Value && ud.DatabaseID == databaseID);
                    // Returning here disposes the transaction without committing it.
                    if (userDatabase == null) { return InvalidResult("Name", LanguageResources.UserDoesNotHaveADefinedPeriodForThisDatabase); }

                    // The old restriction XML is captured before it is cleared, so the audit entry
                    // records what was removed.
                    var splitXml = userDatabase.SplitXml?.ToString(false);

                    userDatabase.SubDatabase = null;
                    userDatabase.SplitXml = null;

                    master.AddAuditLog("USER DATABASE", "REMOVED", user, userDatabase.Database, "Restriction", splitXml,
                        null);

                    // Remove External Links to Dashboards on this database
                    var usersDashboards = AppContext.Master.DashboardRepository.GetDashboardsWithExternalLinksForOwnerAndDatabase(idInt, databaseID);
                    if (usersDashboards.Any())
                    {
                        Dashboards.RemoveExternalLinks(usersDashboards);
                    }

                    // Remove External Links to Favourites on this database
                    var usersFavourites = Favourites.GetFavouritesWithExternalLinksForOwnerAndDatabase(idInt, databaseID);
                    if (usersFavourites.Any())
                    {
                        Favourites.WithoutAuth_RemoveExternalLinks(usersFavourites);
                    }

                    // Changes are saved before the commit. If anything throws earlier, the
                    // transaction is disposed without a commit.
                    master.SaveChanges();
                    transaction.Commit();
                }
                

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Converts the posted restriction and stores it on the user-database pairing. The change
        /// is audited, and the external links on the user's dashboards and favourites for that
        /// database are removed, all in one transaction.
        /// </summary>
        [DorlavexAntiForgery]
        [HttpPost]
        public JsonResult SplitSave(GlobalIdentifier userID, int databaseID, string split)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(userID, GlobalIdentifierLookup);

                var user = master.Users.Find(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                // Checking the pairing exists before the transaction starts lets a missing pairing
                // return a field error without opening a transaction.
                var hasUserDatabase = master.UserDatabases.Any(ud => ud.UserID == idInt.Value && ud.DatabaseID == databaseID);
                if (!hasUserDatabase) { return InvalidResult("Name", LanguageResources.UserDoesNotHaveADefinedPeriodForThisDatabase); }

                using (var transaction = master.Database.BeginTransaction())
                {
                    var userDatabase = master.UserDatabases.SingleOrDefault(ud => ud.UserID == idInt.Value && ud.DatabaseID == databaseID);

                    string subDatabaseBefore = userDatabase.SubDatabase;
                    var splitBefore = userDatabase.SplitXml?.ToString(false);

                    RestrictionXml restrictionXml = RestrictionXmlConverter.Convert(split);
                    // A blank SubDatabase is stored as null, so whitespace is never kept as a
                    // value.
                    if (string.IsNullOrWhiteSpace(restrictionXml.SubDatabase))
                        restrictionXml.SubDatabase = null;

                    userDatabase.SubDatabase = restrictionXml.SubDatabase;
                    userDatabase.SplitXml = restrictionXml;

                    string splitAfter = userDatabase.SplitXml?.ToString(false);

                    // The SubDatabase audit entry is written only when a value existed before or
                    // after. For example, null to "X" is logged, while null to "  " becomes null
                    // to null and is not. The Restriction entry is always written.
                    if (subDatabaseBefore != null || userDatabase.SubDatabase != null)
                    {
                        master.AddAuditLog("USER DATABASE", "UPDATED", user, userDatabase.Database, "Restriction: SubDatabase",
                            subDatabaseBefore, userDatabase.SubDatabase);
                    }
                    master.AddAuditLog("USER DATABASE", "UPDATED", user, userDatabase.Database, "Restriction", splitBefore, splitAfter);

                    // Remove External Links to Dashboards on this database
                    var usersDashboards = AppContext.Master.DashboardRepository.GetDashboardsWithExternalLinksForOwnerAndDatabase(idInt, databaseID);
                    if (usersDashboards.Any())
                    {
                        Dashboards.RemoveExternalLinks(usersDashboards);
                    }

                    // Remove External Links to Favourites on this database
                    var usersFavourites = Favourites.GetFavouritesWithExternalLinksForOwnerAndDatabase(idInt, databaseID);
                    if (usersFavourites.Any())
                    {
                        Favourites.WithoutAuth_RemoveExternalLinks(usersFavourites);
                    }

                    master.SaveChanges();
                    transaction.Commit();
                }
                

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Returns the stored restriction for one pairing as JSON. There is no save in this action.
        /// </summary>
        [HttpPost]
        public JsonResult SplitUser(GlobalIdentifier userID, int databaseID)
        {
            try
            {
                Authorise();

                var idInt = LookupUserId(userID, GlobalIdentifierLookup);

                var user = UserContext.WithoutAuth_GetByID(idInt.Value);

                if (!master.User.CanAdminister(user)) { throw new Exception(LanguageResources.YouAreNotAuthorisedToAdministerThisUser); }

                // Single throws when the user has no pairing for the database; ExceptionResult
                // returns that error.
                var userDatabase = master.UserDatabases.Single(ud => ud.UserID == idInt.Value && ud.DatabaseID == databaseID);

                if (string.IsNullOrEmpty(userDatabase.Split))
                    return Json("");

                RestrictionXml restrictionXml = userDatabase.SplitXml;

                // When the raw split text names a criteria type but its collection is empty, that
                // collection is set to null in the object returned.
                if (userDatabase.Split.Contains("StreamSplitCriteria") && userDatabase.SplitXml.Streams.Count == 0)
                {
                    restrictionXml.Streams = null;
                }

                if (userDatabase.Split.Contains("FunctionSplitCriteria") && userDatabase.SplitXml.Measures.Count == 0)
                {
                    restrictionXml.Measures = null;
                }

                if (userDatabase.Split.Contains("BranchSplitCriteria") && userDatabase.SplitXml.Dimensions.Count == 0)
                {
                    restrictionXml.Dimensions = null;
                }

                restrictionXml.SubDatabase = userDatabase.SubDatabase;

                return Json(restrictionXml);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Row shape returned by Many. ID is the global ID string from the lookup, and GlobalID is
        /// the entity's own Guid.
        /// </summary>
        public class ManyUserModel
        {
            public bool CRMLicence { get; set; }
            public string Email { get; set; }
            public string ID { get; set; }
            public Guid GlobalID { get; set; }
            public string Name { get; set; }
            public string DorlavexLicence { get; set; }
            public bool RebatesLicence { get; set; }
            public string Username { get; set; }
        }

    }
}
