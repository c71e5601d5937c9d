/*
 * Exposes a database's project versions over HTTP: create a version from a posted project, edit
 * the comment on the latest or a given version, list, fetch and revert. Reads go through the
 * version context and are shaped by ContextToApi. It copies the stored version onto the API type
 * and can add a user name, the latest build details and parsed change logs. Creating a version
 * records the acting user. For the built-in dorlavex account, the session principal's name is
 * appended so the real contributor is kept in ModifiedBy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Version = Dorlavex.Models.Master.Version;
using LogBuild = Dorlavex.Master.Models.LogBuild;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/legacy/databases")]
    public class VersionsController : BaseApiController
    {
        public VersionsController(IVersionContext version, IVersionCreationContext versionCreationContext, ILogBuildContext logBuild, SharedModels.IAuthorisationRequestor user, ISessionPrincipalProvider sessionPrincipalProvider)
        {
            Version = version;
            VersionCreationContext = versionCreationContext;
            LogBuild = logBuild;
            AuthorisationUser = user;
            this.SessionPrincipalProvider = sessionPrincipalProvider;
        }

        private IVersionContext Version { get; }
        private IVersionCreationContext VersionCreationContext { get; }
        private ILogBuildContext LogBuild { get; }

        private SharedModels.IAuthorisationRequestor AuthorisationUser { get; }
        private ISessionPrincipalProvider SessionPrincipalProvider { get; }

        [HttpPost]
        [Route("{databaseID}/versions")]
        public DatabaseProjectVersion CreateVersionIfNew(int databaseID, ProjectWithComment projectWithComment, int basedOnVersionNumber = 0)
        {
            var principal = this.SessionPrincipalProvider.FindSessionPrincipal();
            var originalContributor = principal?.Name;
            var username = AuthorisationUser.Username;

            // ModifiedBy example: with username dorlavex and a principal named X it becomes
            // "dorlavex (X)", with no principal just "dorlavex", and any other username is used
            // unchanged. Project is stored as its ToString text, and Number is the based-on
            // version number, 0 when the query omits it.
            var version = new DatabaseProjectVersion
            {
                DatabaseID = databaseID,
                ModifiedOn = System.DateTime.UtcNow,
                ModifiedBy = username == "dorlavex" ? originalContributor == null ? "dorlavex" : $"dorlavex ({originalContributor})" : username,
                Project = projectWithComment.Project.ToString(),
                UserID = AuthorisationUser.ID,
                Number = basedOnVersionNumber,
                Comment = projectWithComment.Comment
            };

            return VersionCreationContext.CreateIfUnique(version, false);
        }

        [HttpPut]
        [Route("{databaseID}/versions/latest")]
        public void UpdateLatestVersionComment(int databaseID, [FromBody] string comment)
        {
            // Both comment endpoints change only the comment and save through Update. A version
            // that is not found raises NotFoundException.
            var version = Version.GetLatestForDatabase(databaseID) ?? throw new NotFoundException(typeof(ApiVersion));

            version.Comment = comment;
            Version.Update(version);
        }

        [HttpPut]
        [Route("{databaseID}/versions/{versionID}")]
        public void UpdateVersionComment(int databaseID, int versionID, [FromBody] string comment)
        {
            // The database ID is passed before the version ID here, the same order GetVersion
            // uses.
            var version = Version.GetByVersionIDDatabaseID(databaseID, versionID) ?? throw new NotFoundException(typeof(ApiVersion));

            version.Comment = comment;
            Version.Update(version);
        }

        [HttpGet]
        [Route("{databaseID}/versions")] //legacy route
        public IEnumerable<ApiVersion> GetAllVersionsForDatabase(int databaseID,
        string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0, bool includeUserDetails = false, bool includeBuildDetails = false, bool excludeProjectDetails = false)
        {
            // Sort and paging values from the query string are passed through unchanged, and their
            // meaning, including a take of 0, is left to GetAllForDatabase.
            var pageRequest = new PageRequest
            {
                SortColumn = sortColumn,
                SortDescending = sortDescending,
                Skip = skip,
                Take = take
            };

            var results = Version.GetAllForDatabase(databaseID, pageRequest);
            // The total match count goes into response headers through the base controller, apart
            // from the page of results returned.
            AddEnumerableHeaders(results.TotalCount);

            // Select is lazy, so each conversion, along with any user or build lookup it makes,
            // runs when the response is enumerated.
            return results.Results.Select(x => ContextToApi(x, includeUserDetails, includeBuildDetails, excludeProjectDetails));
        }

        [HttpGet]
        [Route("{databaseID}/versions/latest")] //legacy route
        public ApiVersion GetLatestVersion(int databaseID)
        {
            var version = Version.GetLatestForDatabase(databaseID) ?? throw new NotFoundException(typeof(ApiVersion));

            // A single fetch always keeps the project and never adds user or build details.
            return ContextToApi(version, excludeProjectDetails: false);
        }

        [HttpGet]
        [Route("{databaseID}/versions/{versionID}")] //legacy route
        public ApiVersion GetVersion(int databaseID, int versionID)
        {
            var version = Version.GetByVersionIDDatabaseID(databaseID, versionID) ?? throw new NotFoundException(typeof(ApiVersion));

            return ContextToApi(version, excludeProjectDetails: false);
        }

        [HttpPost]
        [Route("{databaseID}/versions/{versionID}/revert")]
        public DatabaseProjectVersion Revert(int databaseID, int versionID)
        {
            // The creation context handles the revert and produces the resulting version.
            return VersionCreationContext.Revert(databaseID, versionID);
        }

        private ApiVersion ContextToApi(
            DatabaseProjectVersion version,
            bool includeUserDetails = false,
            bool includeBuildDetails = false,
            bool excludeProjectDetails = false)
        {
            var api = new ApiVersion();
            // Matching properties are copied first, so the steps below only add to or overwrite
            // the copied values.
            api.CopyProperties(version, null, null, null);

            if (includeUserDetails)
            {
                if (version.UserID.HasValue)
                {
                    // A stored ModifiedBy takes priority. Only when it is null is the user's Name
                    // looked up through WithoutAuth_GetByID, and nothing is set when UserID has no
                    // value.
                    api.Username = version.ModifiedBy ?? AppContext.Master.Users.WithoutAuth_GetByID(version.UserID.Value).Name;
                }
            }

            if (includeBuildDetails)
            {
                // The build log is the latest one for this database and version number. If none
                // exists, LogBuild stays unset, and otherwise only its start time, end time,
                // status and time are copied.
                var latestLogBuild = LogBuild.FindLatestForDatabase(version.DatabaseID, version.Number);
                if (latestLogBuild != null)
                {
                    api.LogBuild = new LogBuild
                    {
                        StartTime = latestLogBuild.StartTime,
                        EndTime = latestLogBuild.EndTime,
                        Status = latestLogBuild.Status,
                        Time = latestLogBuild.Time,
                    };
                }
            }

            if (excludeProjectDetails)
            {
                // Project is cleared after the copy, so only this flag removes it from the
                // response.
                api.Project = null;
            }

            if (version.ChangeLogs != null)
            {
                // ChangeLogs is stored as JSON text. It is parsed into a list and sorted by
                // descending ID, so IDs 3, 7, 5 come out as 7, 5, 3.
                var changeLogs = JsonConvert.DeserializeObject<System.Collections.Generic.List<Master.Models.Project.ChangeLog>>(version.ChangeLogs);
                var orderedChangeLogs = changeLogs.OrderByDescending(x => x.ID).ToList();
                api.ChangeLogsObject = orderedChangeLogs;
            }

            // ApiVersion declares its own Comment, so the value is set here directly from the
            // stored version.
            if (version.Comment != null)
            {
                var comment = version.Comment;
                api.Comment = comment;
            }

            return api;
        }

        /// <summary>
        /// Request body for creating a version. It derives from Project and also wraps one, but
        /// CreateVersionIfNew reads only the wrapped Project and Comment.
        /// </summary>
        public class ProjectWithComment : Master.Models.Project.Project
        {
            public Master.Models.Project.Project Project { get; set; }
            public string Comment { get; set; }
        }

        //wrapper for response from DB sourced version
        public class ApiVersion : Version
        {
            public List<Master.Models.Project.ChangeLog> ChangeLogsObject { get; set; }
            public string Comment { get; set; }
            public LogBuild LogBuild { get; set; }
            public string Username { get; set; }
            /// <summary>
            /// UserID is serialised through the global identifier converter for UserId, and a null
            /// ID stays null.
            /// </summary>
            [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
            public int? UserID { get; set; }
        }
    }
}
