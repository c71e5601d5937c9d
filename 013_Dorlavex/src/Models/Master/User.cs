/*
 * Entity for a master-database user that holds account, login, licence and notification fields
 * plus navigation collections, and derives permissions and preferences from them. Per-user
 * preferences live in the Settings collection and are read and written through the
 * case-insensitive string indexer, which Language, CanDebug and ShouldLogQuery build on.
 * Administrative rights are checked in order: IsDorlavex first, then IsAdministrator from a
 * licence-filtered copy of the profile, then named Administration_ settings from that same copy;
 * CanCreateUsers and both CanAdminister overloads chain these checks. Two helpers read and write
 * the ProfilePicture column directly over their own SQL connection, outside the entity
 * collections, and report any failure as null or false.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Dorlavex.Sync.Entities;
using Dorlavex.SharedModels;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Services;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Helpers.ProfileSettings;
using Shared.Models;
using Shared.Security;
using Dorlavex.Master.Helpers.LicenceRequestValidation;
using SqlCommand = System.Data.SqlClient.SqlCommand;
using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.QueryModels;
using Shared;
using Dorlavex.Models.QueryExecution.DefaultQueries;

namespace Dorlavex.Models.Master
{
    public class User : IUserModel,
                        IUserCommunication,
                        ILicencedUser,
                        IAppUser,
                        IHasLanguage,
                        IPasswordDetailsAndMeta
    {
        /// <summary>
        /// Starts every navigation collection as an empty HashSet, so the derived properties and
        /// the indexer can enumerate or add to them on a new instance without null checks.
        /// </summary>
        public User()
        {
            AlertCaches = new HashSet<AlertCache>();
            CustomViews = new HashSet<CustomView>();
            Dashboards = new HashSet<Dashboard>();
            DefaultPeriods = new HashSet<DefinedPeriod>();
            Favourites = new HashSet<Favourite>();
            LogActivities = new HashSet<LogActivity>();
            Offlines = new HashSet<Offline>();
            Settings = new HashSet<Setting>();
            Subscribes = new HashSet<Subscribe>();
            UserDashboards = new HashSet<UserDashboard>();
            UserDatabases = new HashSet<UserDatabase>();
            UserFavourites = new HashSet<UserFavourite>();
            UserFolders = new HashSet<UserFolder>();
            UserMeasureFormattings = new HashSet<UserMeasureFormatting>();
            Exports = new HashSet<Export>();
            Comments = new HashSet<Comment>();
            LogRecents = new HashSet<LogRecent>();
            Solutions = new HashSet<Solution>();
            Versions = new HashSet<Version>();
            OwnedDatabases = new HashSet<Database>();
            DorlavexConnectVersions = new HashSet<DorlavexConnectVersion>();
            DorlavexConnects = new HashSet<DorlavexConnect>();
        }

        public int ID { get; set; }
        public string Username { get; set; }
        public string Grouping { get; set; }
        public string Password { get; set; }
        public int? SelectionFaveID { get; set; }
        public DateTime? LastPasswordChange { get; set; }
        public string Email { get; set; }
        public string GroupName { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public int? ProfileID { get; set; }
        public string Territory { get; set; }
        public string WindowsName { get; set; }
        public bool IsLDAPAuthenticated { get; set; }
        public bool ShowSplash { get; set; }
        public int? HomeDashboardID { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string Timezone { get; set; }
        public bool IsLocked { get; set; }
        public int FailedLoginAttempts { get; set; }
        public DateTime? NextLoginAttempt { get; set; }
        public string DorlavexLicence { get; set; }
        public string Team { get; set; }
        public string CRMRestriction { get; set; }
        public bool CRMLicence { get; set; }
        public bool RebatesLicence { get; set; }
        public TimeSpan? CRMEmailMyAgenda { get; set; }
        public bool CRMEmailNotifications { get; set; }
        public DateTime? CRMAgendaNextRun { get; set; }
        public bool NotifyBuildFailures { get; set; }
        public bool NotifySyncFailures { get; set; }
        public string Salt { get; set; }
        public string HashScheme { get; set; }
        public DateTime? LastLogin { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsSSOAuthenticated { get; set; }
        public Guid GlobalID { get; set; }

        public virtual ICollection<AlertCache> AlertCaches { get; set; }
        public virtual ICollection<CustomView> CustomViews { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<DefinedPeriod> DefaultPeriods { get; set; }
        public virtual ICollection<Favourite> Favourites { get; set; }
        public virtual ICollection<LogActivity> LogActivities { get; set; }
        public virtual ICollection<Offline> Offlines { get; set; }
        public virtual Profile Profile { get; set; }
        public virtual ICollection<Setting> Settings { get; set; }
        public virtual ICollection<Subscribe> Subscribes { get; set; }
        public virtual ICollection<UserDashboard> UserDashboards { get; set; }
        public virtual ICollection<UserDatabase> UserDatabases { get; set; }
        public virtual ICollection<UserFavourite> UserFavourites { get; set; }
        public virtual ICollection<UserFolder> UserFolders { get; set; }
        public virtual ICollection<UserMeasureFormatting> UserMeasureFormattings { get; set; }
        public virtual ICollection<Export> Exports { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual ICollection<LogRecent> LogRecents { get; set; }
        public virtual ICollection<Solution> Solutions { get; set; }
        public virtual ICollection<Version> Versions { get; set; }
        public virtual ICollection<Database> OwnedDatabases { get; set; }
        public virtual ICollection<DorlavexConnectVersion> DorlavexConnectVersions { get; set; }
        public virtual ICollection<DorlavexConnect> DorlavexConnects { get; set; }

        public IEnumerable<Dashboard> AllDashboards
        {
            get
            {
                // Combines dashboards the user owns, those linked through UserDashboards, and
                // those inside each linked folder. The Union calls are lazy, so the navigation
                // properties are only read when the result is enumerated.
                IEnumerable<Dashboard> dashboards = Dashboards.Union(UserDashboards.Select(ud => ud.Dashboard));
                foreach (Folder fl in UserFolders.Select(uf => uf.Folder))
                {
                    dashboards = dashboards.Union(fl.Dashboards);
                }
                return dashboards.Distinct();
            }
        }

        public IEnumerable<Favourite> AllFavourites
        {
            get
            {
                IEnumerable<Favourite> retval = Favourites.Union(UserFavourites.Select(uf => uf.Favourite));

                foreach (Folder fl in UserFolders.Select(ufg => ufg.Folder))
                {
                    retval = retval.Union(fl.Favourites);
                }

                // The accessible database IDs are materialised once, and any favourite whose
                // DatabaseID has no UserDatabases row is dropped, even if the user owns it. For
                // example, with databases {3, 7}, a favourite on database 5 is excluded.
                var userDatabases = UserDatabases.Select(udb => udb.DatabaseID).ToList();

                return retval.Distinct().Where(f => userDatabases.Contains(f.DatabaseID));
            }
        }

        /// <summary>
        /// Can this user see messages about incorrect schema.xml
        /// </summary>
        public bool CanDebug { get { return this["debug"]?.ToLower() == "true" || IsDorlavex; } }

        /// <summary>
        /// Name shown in logs
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A Name made only of spaces passes this check and comes back trimmed to an empty
                // string.
                if (String.IsNullOrEmpty(Name))
                {
                    return Username.Trim();
                }
                else
                {
                    return Name.Trim();
                }
            }
        }

        /// <summary>
        /// Aliases Password, so setting either property changes the same stored value.
        /// </summary>
        public string HashedPassword
        {
            get { return Password; }
            set { Password = value; }
        }

        /// <summary>
        /// Reads the Administration flag from the profile copy built with both licence options off.
        /// When Profile is null, the flag comes from a freshly constructed Profile.
        /// </summary>
        public bool IsAdministrator { get { return GetProfileOrDefault(false, false).Administration; } }

        /// <summary>
        /// Is this the built-in Dorlavex user?
        /// </summary>
        public bool IsDorlavex { get { return Username.Trim().ToLower() == "dorlavex"; } }

        /// <summary>
        /// Stored as the "Language" setting. Because the indexer ignores case, an existing setting
        /// named "language" is read and overwritten instead of a second one being added.
        /// </summary>
        public string Language
        {
            get
            {
                return this["Language"];
            }
            set
            {
                this["Language"] = value;
            }
        }

        /// <summary>
        /// Resolves the IANA zone ID, so a user with no timezone gets the "UTC" zone.
        /// </summary>
        public TimeZoneInfo TimeZoneInfo { get { return Shared.Utilities.TimeZoneInfoFromIanaZoneID(TimezoneOrDefault); } }

        public string TimezoneOrDefault
        {
            get
            {
                // Null, empty and whitespace-only values all fall back to "UTC".
                if (String.IsNullOrWhiteSpace(Timezone))
                {
                    return "UTC";
                }
                else
                {
                    return Timezone;
                }
            }
        }

        /// <summary>
        /// Aliases GroupName. CanAdminister(IUserModel) reads the other user's group through this
        /// property.
        /// </summary>
        public string Group { get { return GroupName; } set { GroupName = value; } }

        /// <summary>
        /// Setting names are compared after lowercasing, so "Debug" and "debug" address the same
        /// entry. The getter returns null when no entry matches, and Single throws if two entries
        /// match after lowercasing.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (!Settings.Any(c => c.Name.ToLower() == name.ToLower()))
                {
                    return null;
                }
                else
                {
                    return Settings.Single((Setting c) => c.Name.ToLower() == name.ToLower()).Value;
                }
            }
            set
            {
                // An existing entry is updated in place, so assigning null keeps the entry with a
                // null Value rather than removing it.
                if (Settings.Any((Setting c) => c.Name.ToLower() == name.ToLower()))
                {
                    Settings.Single((Setting c) => c.Name.ToLower() == name.ToLower()).Value = value;
                }
                else
                {
                    // A null value for a name that is not present adds nothing. A new entry is
                    // stamped with this user's current ID.
                    if (value != null)
                    {
                        Settings.Add(new Setting()
                        {
                            UserID = ID,
                            Name = name,
                            Value = value
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored picture bytes for one user ID. It returns null when no row matches or
        /// when anything throws, including opening the connection.
        /// </summary>
        public static byte[] LoadProfilePicture(UserId userID)
        {
            using (SqlConnection conn = DorlavexMaster.SqlConnection())
            {
                try
                {
                    conn.Open();

                    string sql = "select ProfilePicture from dbo.Users where ID = @id";
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@id", userID.ToString());
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    // Copies the column in 256-byte chunks starting at startIndex.
                                    // The loop stops after the first chunk shorter than the
                                    // buffer: 600 bytes reads 256, 256 and then 88; exactly 512
                                    // bytes ends with a read of 0.
                                    const int bufferSize = 256;
                                    long startIndex = 0;
                                    byte[] buffer;
                                    long bytes;

                                    do
                                    {
                                        buffer = new byte[bufferSize];
                                        bytes = reader.GetBytes(0, startIndex, buffer, 0, bufferSize);
                                        stream.Write(buffer, 0, (int)bytes);
                                        startIndex += bytes;
                                    }
                                    while (bytes == bufferSize);

                                    return stream.ToArray();
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Delegates to the master credential check using this user's Username. The Password and
        /// Salt fields on this instance are not consulted here.
        /// </summary>
        public bool Authenticate(Dorlavex.AppContext appContext, string password)
        {
            return appContext.Master.IsValidCredentials(Username, password);
        }

        [Obsolete("Use ProfileSettingContext.GetAllForUser instead")]
        public Profile GetProfileOrDefault(bool includeFinancialStatements = false, bool includeBudgetingAndForecasting = false)
        {
            // With no profile attached, callers get an empty Profile, so flags read from it take
            // that type's defaults.
            if (Profile == null)
            {
                return new Profile();
            }

            // Builds a new Profile with new ProfileSetting objects whose values are passed through
            // the licence provider with the two flags. Changes made by callers to the result never
            // reach the stored Profile.
            var provider = new LicenceRestrictedProfileSettingProvider(includeFinancialStatements, includeBudgetingAndForecasting);

            return new Profile
            {
                ID = Profile.ID,
                Name = Profile.Name,
                IsSystemProfile = Profile.IsSystemProfile,
                IsUserProfile = Profile.IsUserProfile,
                ProfileSettings = Profile.ProfileSettings.Select(ps => new ProfileSetting { Name = ps.Name, Value = provider.GetTransformedValue(this, ps.Name, ps.Value) }).ToList()
            };
        }

        public DateTime GetUserDate()
        {
            // Gives the current time in the user's zone, falling back to UtcNow when the zone
            // lookup yields null.
            TimeZoneInfo userTimeZoneInfo = TimeZoneInfo;

            if (userTimeZoneInfo != null)
            {
                return Shared.Utilities.DateTimeNowWithTimezone(userTimeZoneInfo);
            }

            return DateTime.UtcNow;
        }

        /// <summary>
        /// Saves the current User's profile picture
        /// </summary>
        /// <returns>The outcome of the save</returns>
        public bool SaveProfilePicture(byte[] image)
        {
            using (SqlConnection conn = DorlavexMaster.SqlConnection())
            {
                try
                {
                    conn.Open();

                    string sql = "update dbo.Users set ProfilePicture = (@image), ModifiedOn = getdate() where ID = @id";
                    // For a null image, the parameter placeholder is replaced with a literal null
                    // in the SQL text, so the column is cleared without adding an @image
                    // parameter.
                    if (image == null)
                    {
                        sql = sql.Replace("(@image)", "null");
                    }

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@id", ID);
                        if (image != null)
                        {
                            // Non-null images are sent as a binary parameter. ModifiedOn is set by
                            // the database server's getdate(), not by this instance.
                            cmd.Parameters.Add(new SqlParameter("@image", System.Data.SqlDbType.Binary) { Value = image.ToArray() });
                        }
                        cmd.ExecuteNonQuery();
                        // Returns true only when this execution reports exactly one affected row.
                        // Any exception, including a failed connection, returns false.
                        return cmd.ExecuteNonQuery() == 1;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool ShouldLogQuery(DorlavexMaster master)
        {
            // True when either the user's or the master-wide "logquery" setting equals "true",
            // ignoring case. A missing setting is null and counts as false.
            return this["logquery"]?.ToLower() == "true" || master["logquery"]?.ToLower() == "true";
        }

        /// <summary>
        /// Determines whether this user can create other users.
        /// </summary>
        public bool CanCreateUsers
        {
            get
            {
                // AllUsers grants the right on its own, but each scoped right also needs this user
                // to have a non-empty value for that scope. For example, UsersInSameTeam with an
                // empty Team does not count.
                return CanAdminister("AllUsers") ||
                    (CanAdminister("UsersInSameGroup") && !String.IsNullOrEmpty(GroupName)) ||
                    (CanAdminister("UsersInSameTerritory") && !String.IsNullOrEmpty(Territory)) ||
                    (CanAdminister("UsersInSameTeam") && !String.IsNullOrEmpty(Team));
            }
        }

        /// <summary>
        /// Determines whether this user can administer the application.
        /// </summary>
        public bool CanAdminister(string administrationArea)
        {
            // The built-in user bypasses every check, and non-administrators are refused before
            // the profile is consulted. Otherwise the profile's boolean setting "Administration_"
            // plus the area decides, for example "Administration_AllUsers".
            if (IsDorlavex)
            {
                return true;
            }

            if (!IsAdministrator)
            {
                return false;
            }

            return GetProfileOrDefault(false, false)["Administration_" + administrationArea];
        }

        /// <summary>
        /// Determines whether the current user can manage the other user.
        /// </summary>
        /// <param name="user">The user that the current user wants to manage.</param>
        public bool CanAdminister(IUserModel user)
        {
            if (IsDorlavex)
            {
                return true;
            }

            // A target with ID 0 is allowed whenever this user may create users, whatever its
            // group, territory or team.
            if (user.ID == 0 && CanCreateUsers)
            {
                return true;
            }

            if (CanAdminister("AllUsers"))
            {
                return true;
            }

            // Each scoped check needs this user's value to be non-blank and to equal the target's
            // value exactly, so "Sales" and "sales" do not match. A null value on the target never
            // matches.
            if (CanAdminister("UsersInSameGroup") && !string.IsNullOrWhiteSpace(GroupName) && GroupName == user.Group)
            {
                return true;
            }

            if (CanAdminister("UsersInSameTerritory") && !string.IsNullOrWhiteSpace(Territory) && Territory == user.Territory)
            {
                return true;
            }

            if (CanAdminister("UsersInSameTeam") && !string.IsNullOrWhiteSpace(Team) && Team == user.Team)
            {
                return true;
            }

            return false;
        }
    }
}
