/*
 * Carries one Jira issue as an event-log entry. JiraIssueStructure holds the issue's standard
 * fields, its time-tracking values, its parent link and a fixed set of numbered custom fields, all
 * as strings. A caller either builds that structure and hands it to the first constructor, or
 * passes named arguments to the second, which copies each one into the matching property. After
 * construction LogStructure is fixed, and GetLogType, GetSource and PayloadToString report the
 * shared type tag, the source label and a text form of the structure.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// Follows the same pattern as HubspotOwner and the other log classes here: a static type tag
    /// and source, a nested string-only structure, two constructors and a read-only LogStructure.
    /// </summary>
    public class JiraIssue : INoOrganisationEventLog
    {
        /// <summary>
        /// Static rather than per instance, so every JiraIssue reports the same tag through
        /// GetLogType. Reassigning it would change the tag for all issues, including ones already
        /// built.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.JIRA_ISSUE;
        /// <summary>
        /// Read by GetSource on every call. Like LogType, it is shared by all instances and not
        /// tied to any particular project or issue.
        /// </summary>
        public static string Source = "Jira";

        /// <summary>
        /// Property bag passed on as the payload. Nothing here parses or checks values, so dates,
        /// numbers, durations and identifiers arrive as whatever text the caller supplied, and any
        /// property left unset is null.
        /// </summary>
        public class JiraIssueStructure : ILogStructure
        {
            /// <summary>
            /// Key and IssueId are two separate identifiers for the issue. Both are optional, so an
            /// instance can exist with neither set, and nothing here checks that they refer to the
            /// same issue.
            /// </summary>
            public string Key { get; set; }
            public string IssueId { get; set; }
            /// <summary>
            /// Reporter name, id and email are filled independently. A record may carry an id with
            /// no email or the reverse, so code reading the payload has to cope with any of them
            /// being null.
            /// </summary>
            public string ReporterName { get; set; }
            public string ReporterId { get; set; }
            public string ReporterEmail { get; set; }
            /// <summary>
            /// The assignee fields mirror the reporter trio and follow the same rule: each is set
            /// on its own, and leaving all three null is allowed.
            /// </summary>
            public string AssigneeName { get; set; }
            public string AssigneeId { get; set; }
            public string AssigneeEmail { get; set; }
            /// <summary>
            /// Project key, name and id are stored separately, with no check that they agree with
            /// each other.
            /// </summary>
            public string ProjectKey { get; set; }
            public string ProjectName { get; set; }
            public string ProjectId { get; set; }
            /// <summary>
            /// Created, Updated, Duedate and ResolutionDate are text, not DateTime values. Their
            /// format is whatever the caller passes, and no time-zone or ordering check is made
            /// between them.
            /// </summary>
            public string Created { get; set; }
            public string Updated { get; set; }
            public string Duedate { get; set; }
            public string ResolutionDate { get; set; }
            /// <summary>
            /// Priority and IssueType each come as a display value plus a separate id property. The
            /// two halves are independent strings and may be set one without the other.
            /// </summary>
            public string Priority { get; set; }
            public string PriorityId { get; set; }
            public string IssueType { get; set; }
            public string IssueTypeId { get; set; }
            /// <summary>
            /// Status and StatusCategory (further down) are separate properties, and the class does
            /// not derive one from the other.
            /// </summary>
            public string Status { get; set; }
            /// <summary>
            /// Summary and Description may hold long free text. They are kept unchanged, and this
            /// class does no trimming or escaping.
            /// </summary>
            public string Summary { get; set; }
            /// <summary>
            /// IssueLinks, Labels, Components, FixVersions and Versions are single strings, so any
            /// list the caller has must already be turned into text before it is stored. No joining
            /// or splitting happens in this class.
            /// </summary>
            public string IssueLinks { get; set; }
            public string Labels { get; set; }
            public string Components { get; set; }
            public string FixVersions { get; set; }
            public string Versions { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// Votes is a string like every other field, so a count stays text here and is not
            /// validated as a number.
            /// </summary>
            public string Votes { get; set; }
            /// <summary>
            /// Environment is free text stored as given, like Description.
            /// </summary>
            public string Environment { get; set; }
            /// <summary>
            /// The aggregate time values sit beside the plain Timeestimate, Timeoriginalestimate
            /// and Timespent fields below. Both groups are stored as given, with no unit conversion
            /// or arithmetic between them.
            /// </summary>
            public string Aggregatetimeestimate { get; set; }
            public string Aggregatetimeoriginalestimate { get; set; }
            public string Aggregatetimespent { get; set; }
            /// <summary>
            /// Only the parent's summary and key are captured, not a full parent record. Both stay
            /// null for an issue built without them.
            /// </summary>
            public string ParentSummary { get; set; }
            public string ParentKey { get; set; }
            /// <summary>
            /// Resolution is separate from ResolutionDate above, and the class does not require one
            /// when the other is present.
            /// </summary>
            public string Resolution { get; set; }
            public string StatusCategory { get; set; }
            /// <summary>
            /// Three plain time-tracking values, kept as text alongside the aggregate group above.
            /// </summary>
            public string Timeestimate { get; set; }
            public string Timeoriginalestimate { get; set; }
            public string Timespent { get; set; }
            /// <summary>
            /// From here on, each Customfield property is named after a fixed numeric field id.
            /// Only the ids listed get a slot, so carrying any other custom field means adding a
            /// property, a constructor parameter and an assignment.
            /// </summary>
            public string Customfield_10010 { get; set; }
            public string Customfield_10020 { get; set; }
            public string Customfield_10027 { get; set; }
            public string Customfield_10028 { get; set; }
            /// <summary>
            /// Each of these properties has a public setter, so the structure can still be changed
            /// after construction even though LogStructure itself cannot be replaced.
            /// </summary>
            public string Customfield_10038 { get; set; }
            public string Customfield_10054 { get; set; }
            public string Customfield_10055 { get; set; }
            public string Customfield_10056 { get; set; }
            public string Customfield_10057 { get; set; }
            public string Customfield_10058 { get; set; }
            public string Customfield_10075 { get; set; }
            public string Customfield_10076 { get; set; }
            public string Customfield_10082 { get; set; }
            public string Customfield_10084 { get; set; }
            public string Customfield_10085 { get; set; }
            public string Customfield_10086 { get; set; }
            public string Customfield_10091 { get; set; }
            public string Customfield_10092 { get; set; }
            public string Customfield_10098 { get; set; }
            public string Customfield_10099 { get; set; }
            public string Customfield_10100 { get; set; }
            public string Customfield_10101 { get; set; }
            public string Customfield_10102 { get; set; }
            public string Customfield_10103 { get; set; }
            public string Customfield_10104 { get; set; }
            /// <summary>
            /// The numbering is ascending but not continuous. Adding a field anywhere in the run
            /// means placing it at the matching position in the constructor's parameter list too,
            /// because positional callers rely on that order.
            /// </summary>
            public string Customfield_10131 { get; set; }
            public string Customfield_10132 { get; set; }
            public string Customfield_10134 { get; set; }
            public string Customfield_10137 { get; set; }
            public string Customfield_10138 { get; set; }
            public string Customfield_10139 { get; set; }
            /// <summary>
            /// All custom values share the same string type whatever the source field holds, so
            /// numeric, date or list values arrive here unparsed.
            /// </summary>
            public string Customfield_10140 { get; set; }
            public string Customfield_10141 { get; set; }
            public string Customfield_10142 { get; set; }
            public string Customfield_10153 { get; set; }
            public string Customfield_10154 { get; set; }
            public string Customfield_10155 { get; set; }
            public string Customfield_10156 { get; set; }
            public string Customfield_10157 { get; set; }
            public string Customfield_10158 { get; set; }
            public string Customfield_10159 { get; set; }
            /// <summary>
            /// Like the other custom fields, these values are stored as opaque strings, and the
            /// class gives no meaning to any particular id.
            /// </summary>
            public string Customfield_10162 { get; set; }
            public string Customfield_10163 { get; set; }
            public string Customfield_10164 { get; set; }
            public string Customfield_10165 { get; set; }
            public string Customfield_10166 { get; set; }
            public string Customfield_10167 { get; set; }
            public string Customfield_10168 { get; set; }
            public string Customfield_10169 { get; set; }
            public string Customfield_10170 { get; set; }
            public string Customfield_10171 { get; set; }
            public string Customfield_10173 { get; set; }
            public string Customfield_10174 { get; set; }
            public string Customfield_10175 { get; set; }
            public string Customfield_10176 { get; set; }
            public string Customfield_10177 { get; set; }
            public string Customfield_10178 { get; set; }
            public string Customfield_10180 { get; set; }
            public string Customfield_10181 { get; set; }
            public string Customfield_10182 { get; set; }
            public string Customfield_10183 { get; set; }
            public string Customfield_10184 { get; set; }
            public string Customfield_10185 { get; set; }
            /// <summary>
            /// Each custom property has a matching lower-case constructor parameter. Renaming one
            /// side without the other breaks callers that use named arguments at compile time.
            /// </summary>
            public string Customfield_10193 { get; set; }
            public string Customfield_10194 { get; set; }
            public string Customfield_10195 { get; set; }
            public string Customfield_10196 { get; set; }
            public string Customfield_10198 { get; set; }
            public string Customfield_10199 { get; set; }
            public string Customfield_10200 { get; set; }
            public string Customfield_10201 { get; set; }
            public string Customfield_10202 { get; set; }
            public string Customfield_10203 { get; set; }
            public string Customfield_10204 { get; set; }
            public string Customfield_10205 { get; set; }
            public string Customfield_10206 { get; set; }
            /// <summary>
            /// Because of the constructor's defaults, any of these left out of a call is null
            /// rather than an empty string.
            /// </summary>
            public string Customfield_10207 { get; set; }
            public string Customfield_10208 { get; set; }
            public string Customfield_10209 { get; set; }
            public string Customfield_10210 { get; set; }
            public string Customfield_10211 { get; set; }
            public string Customfield_10212 { get; set; }
            public string Customfield_10213 { get; set; }
            /// <summary>
            /// Unset custom fields stay null, so a record carrying only a few ids still has every
            /// other custom property present and null in the structure.
            /// </summary>
            public string Customfield_10215 { get; set; }
            public string Customfield_10216 { get; set; }
            public string Customfield_10217 { get; set; }
            public string Customfield_10218 { get; set; }
            public string Customfield_10219 { get; set; }
            public string Customfield_10220 { get; set; }
            public string Customfield_10221 { get; set; }
            public string Customfield_10223 { get; set; }
            public string Customfield_10224 { get; set; }
            public string Customfield_10225 { get; set; }
            public string Customfield_10226 { get; set; }
            public string Customfield_10227 { get; set; }
            public string Customfield_10228 { get; set; }
            public string Customfield_10229 { get; set; }
            public string Customfield_10230 { get; set; }
            public string Customfield_10231 { get; set; }
            public string Customfield_10234 { get; set; }
            /// <summary>
            /// The ids jump here between two ranges, and nothing in this class depends on them
            /// being contiguous.
            /// </summary>
            public string Customfield_10253 { get; set; }
            public string Customfield_10255 { get; set; }
            public string Customfield_10256 { get; set; }
            public string Customfield_10257 { get; set; }
            public string Customfield_10258 { get; set; }
            public string Customfield_10259 { get; set; }
            public string Customfield_10260 { get; set; }
            public string Customfield_10261 { get; set; }
            /// <summary>
            /// This is the last property of the structure. A field added after it must also be
            /// appended as the final constructor parameter and the final assignment, so the three
            /// lists stay aligned.
            /// </summary>
            public string Customfield_10262 { get; set; }
        }

        /// <summary>
        /// Returns the shared static tag, not a per-instance value.
        /// </summary>
        public TypeEnum GetLogType() => LogType;
        /// <summary>
        /// Always returns the static Source string, whatever the structure contains.
        /// </summary>
        public string GetSource() => Source;

        /// <summary>
        /// Stores the given structure object itself, not a copy, so edits made later through the
        /// caller's reference appear in the next payload.
        /// </summary>
        public JiraIssue(JiraIssueStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Every parameter defaults to null, so callers can name only the fields they have; naming
        /// just key and status, for example, leaves every other property null. Positional calls
        /// must follow this exact parameter order, which matches the property order above.
        /// </summary>
        public JiraIssue(
            string key = null,
            string issueId= null,
            string reporterName= null,
            string reporterId= null,
            string reporterEmail= null,
            string assigneeName= null,
            string assigneeId= null,
            string assigneeEmail= null,
            string projectKey= null,
            string projectName= null,
            string projectId= null,
            string created= null,
            string updated= null,
            string duedate= null,
            string resolutionDate= null,
            string priority= null,
            string priorityId= null,
            string issueType= null,
            string issueTypeId= null,
            string status= null,
            string summary= null,
            string issueLinks= null,
            string labels= null,
            string components= null,
            string fixVersions= null,
            string versions= null,
            string description= null,
            string votes= null,
            string environment= null,
            string aggregatetimeestimate= null,
            string aggregatetimeoriginalestimate= null,
            string aggregatetimespent= null,
            string parentSummary= null,
            string parentKey= null,
            string resolution= null,
            string statusCategory= null,
            string timeestimate= null,
            string timeoriginalestimate= null,
            string timespent = null,
            string customfield_10010 = null,
            string customfield_10020 = null,
            string customfield_10027 = null,
            string customfield_10028 = null,
            string customfield_10038 = null,
            string customfield_10054 = null,
            string customfield_10055 = null,
            string customfield_10056 = null,
            string customfield_10057 = null,
            string customfield_10058 = null,
            string customfield_10075 = null,
            string customfield_10076 = null,
            string customfield_10082 = null,
            string customfield_10084 = null,
            string customfield_10085 = null,
            string customfield_10086 = null,
            string customfield_10091 = null,
            string customfield_10092 = null,
            string customfield_10098 = null,
            string customfield_10099 = null,
            string customfield_10100 = null,
            string customfield_10101 = null,
            string customfield_10102 = null,
            string customfield_10103 = null,
            string customfield_10104 = null,
            string customfield_10131 = null,
            string customfield_10132 = null,
            string customfield_10134 = null,
            string customfield_10137 = null,
            string customfield_10138 = null,
            string customfield_10139 = null,
            string customfield_10140 = null,
            string customfield_10141 = null,
            string customfield_10142 = null,
            string customfield_10153 = null,
            string customfield_10154 = null,
            string customfield_10155 = null,
            string customfield_10156 = null,
            string customfield_10157 = null,
            string customfield_10158 = null,
            string customfield_10159 = null,
            string customfield_10162 = null,
            string customfield_10163 = null,
            string customfield_10164 = null,
            string customfield_10165 = null,
            string customfield_10166 = null,
            string customfield_10167 = null,
            string customfield_10168 = null,
            string customfield_10169 = null,
            string customfield_10170 = null,
            string customfield_10171 = null,
            string customfield_10173 = null,
            string customfield_10174 = null,
            string customfield_10175 = null,
            string customfield_10176 = null,
            string customfield_10177 = null,
            string customfield_10178 = null,
            string customfield_10180 = null,
            string customfield_10181 = null,
            string customfield_10182 = null,
            string customfield_10183 = null,
            string customfield_10184 = null,
            string customfield_10185 = null,
            string customfield_10193 = null,
            string customfield_10194 = null,
            string customfield_10195 = null,
            string customfield_10196 = null,
            string customfield_10198 = null,
            string customfield_10199 = null,
            string customfield_10200 = null,
            string customfield_10201 = null,
            string customfield_10202 = null,
            string customfield_10203 = null,
            string customfield_10204 = null,
            string customfield_10205 = null,
            string customfield_10206 = null,
            string customfield_10207 = null,
            string customfield_10208 = null,
            string customfield_10209 = null,
            string customfield_10210 = null,
            string customfield_10211 = null,
            string customfield_10212 = null,
            string customfield_10213 = null,
            string customfield_10215 = null,
            string customfield_10216 = null,
            string customfield_10217 = null,
            string customfield_10218 = null,
            string customfield_10219 = null,
            string customfield_10220 = null,
            string customfield_10221 = null,
            string customfield_10223 = null,
            string customfield_10224 = null,
            string customfield_10225 = null,
            string customfield_10226 = null,
            string customfield_10227 = null,
            string customfield_10228 = null,
            string customfield_10229 = null,
            string customfield_10230 = null,
            string customfield_10231 = null,
            string customfield_10234 = null,
            string customfield_10253 = null,
            string customfield_10255 = null,
            string customfield_10256 = null,
            string customfield_10257 = null,
            string customfield_10258 = null,
            string customfield_10259 = null,
            string customfield_10260 = null,
            string customfield_10261 = null,
            string customfield_10262 = null)
        {
            // Copies each argument into the property of the same name. The assignment list follows
            // the parameter list line for line, which makes a missed or crossed field easy to spot
            // when one is added.
            LogStructure = new JiraIssueStructure
            {
                Key = key,
                IssueId = issueId,
                ReporterName = reporterName,
                ReporterId = reporterId,
                ReporterEmail = reporterEmail,
                AssigneeName = assigneeName,
                AssigneeId = assigneeId,
                AssigneeEmail = assigneeEmail,
                ProjectKey = projectKey,
                ProjectName = projectName,
                ProjectId = projectId,
                Created = created,
                Updated = updated,
                Duedate = duedate,
                ResolutionDate = resolutionDate,
                Priority = priority,
                PriorityId = priorityId,
                IssueType = issueType,
                IssueTypeId = issueTypeId,
                Status = status,
                Summary = summary,
                IssueLinks = issueLinks,
                Labels = labels,
                Components = components,
                FixVersions = fixVersions,
                Versions = versions,
                Description = description,
                Votes = votes,
                Environment = environment,
                Aggregatetimeestimate = aggregatetimeestimate,
                Aggregatetimeoriginalestimate = aggregatetimeoriginalestimate,
                Aggregatetimespent = aggregatetimespent,
                ParentSummary = parentSummary,
                ParentKey = parentKey,
                Resolution = resolution,
                StatusCategory = statusCategory,
                Timeestimate = timeestimate,
                Timeoriginalestimate = timeoriginalestimate,
                Timespent = timespent,
                Customfield_10010 = customfield_10010,
                Customfield_10020 = customfield_10020,
                Customfield_10027 = customfield_10027,
                Customfield_10028 = customfield_10028,
                Customfield_10038 = customfield_10038,
                Customfield_10054 = customfield_10054,
                Customfield_10055 = customfield_10055,
                Customfield_10056 = customfield_10056,
                Customfield_10057 = customfield_10057,
                Customfield_10058 = customfield_10058,
                Customfield_10075 = customfield_10075,
                Customfield_10076 = customfield_10076,
                Customfield_10082 = customfield_10082,
                Customfield_10084 = customfield_10084,
                Customfield_10085 = customfield_10085,
                Customfield_10086 = customfield_10086,
                Customfield_10091 = customfield_10091,
                Customfield_10092 = customfield_10092,
                Customfield_10098 = customfield_10098,
                Customfield_10099 = customfield_10099,
                Customfield_10100 = customfield_10100,
                Customfield_10101 = customfield_10101,
                Customfield_10102 = customfield_10102,
                Customfield_10103 = customfield_10103,
                Customfield_10104 = customfield_10104,
                Customfield_10131 = customfield_10131,
                Customfield_10132 = customfield_10132,
                Customfield_10134 = customfield_10134,
                Customfield_10137 = customfield_10137,
                Customfield_10138 = customfield_10138,
                Customfield_10139 = customfield_10139,
                Customfield_10140 = customfield_10140,
                Customfield_10141 = customfield_10141,
                Customfield_10142 = customfield_10142,
                Customfield_10153 = customfield_10153,
                Customfield_10154 = customfield_10154,
                Customfield_10155 = customfield_10155,
                Customfield_10156 = customfield_10156,
                Customfield_10157 = customfield_10157,
                Customfield_10158 = customfield_10158,
                Customfield_10159 = customfield_10159,
                Customfield_10162 = customfield_10162,
                Customfield_10163 = customfield_10163,
                Customfield_10164 = customfield_10164,
                Customfield_10165 = customfield_10165,
                Customfield_10166 = customfield_10166,
                Customfield_10167 = customfield_10167,
                Customfield_10168 = customfield_10168,
                Customfield_10169 = customfield_10169,
                Customfield_10170 = customfield_10170,
                Customfield_10171 = customfield_10171,
                Customfield_10173 = customfield_10173,
                Customfield_10174 = customfield_10174,
                Customfield_10175 = customfield_10175,
                Customfield_10176 = customfield_10176,
                Customfield_10177 = customfield_10177,
                Customfield_10178 = customfield_10178,
                Customfield_10180 = customfield_10180,
                Customfield_10181 = customfield_10181,
                Customfield_10182 = customfield_10182,
                Customfield_10183 = customfield_10183,
                Customfield_10184 = customfield_10184,
                Customfield_10185 = customfield_10185,
                Customfield_10193 = customfield_10193,
                Customfield_10194 = customfield_10194,
                Customfield_10195 = customfield_10195,
                Customfield_10196 = customfield_10196,
                Customfield_10198 = customfield_10198,
                Customfield_10199 = customfield_10199,
                Customfield_10200 = customfield_10200,
                Customfield_10201 = customfield_10201,
                Customfield_10202 = customfield_10202,
                Customfield_10203 = customfield_10203,
                Customfield_10204 = customfield_10204,
                Customfield_10205 = customfield_10205,
                Customfield_10206 = customfield_10206,
                Customfield_10207 = customfield_10207,
                Customfield_10208 = customfield_10208,
                Customfield_10209 = customfield_10209,
                Customfield_10210 = customfield_10210,
                Customfield_10211 = customfield_10211,
                Customfield_10212 = customfield_10212,
                Customfield_10213 = customfield_10213,
                Customfield_10215 = customfield_10215,
                Customfield_10216 = customfield_10216,
                Customfield_10217 = customfield_10217,
                Customfield_10218 = customfield_10218,
                Customfield_10219 = customfield_10219,
                Customfield_10220 = customfield_10220,
                Customfield_10221 = customfield_10221,
                Customfield_10223 = customfield_10223,
                Customfield_10224 = customfield_10224,
                Customfield_10225 = customfield_10225,
                Customfield_10226 = customfield_10226,
                Customfield_10227 = customfield_10227,
                Customfield_10228 = customfield_10228,
                Customfield_10229 = customfield_10229,
                Customfield_10230 = customfield_10230,
                Customfield_10231 = customfield_10231,
                Customfield_10234 = customfield_10234,
                Customfield_10253 = customfield_10253,
                Customfield_10255 = customfield_10255,
                Customfield_10256 = customfield_10256,
                Customfield_10257 = customfield_10257,
                Customfield_10258 = customfield_10258,
                Customfield_10259 = customfield_10259,
                Customfield_10260 = customfield_10260,
                Customfield_10261 = customfield_10261,
                Customfield_10262 = customfield_10262
            };
        }

        /// <summary>
        /// Get-only and assigned only in the constructors, so an instance never switches to a
        /// different structure, though the structure's own properties stay settable.
        /// </summary>
        public ILogStructure LogStructure { get; }
        /// <summary>
        /// Passes the stored structure object to MetricsLogger.PayloadToString on each call, so the
        /// text is built from whatever values that object holds at the time rather than at
        /// construction.
        /// </summary>
        public string PayloadToString() => MetricsLogger.PayloadToString(LogStructure);
    }
}
