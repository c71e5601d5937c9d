/*
 * Wraps a record of Jira issue fields as an event log with a fixed log type and source, and turns
 * it into payload text. The record can be built directly or filled by Newtonsoft.Json from JSON,
 * which goes through the long optional-parameter constructor and copies each named value into a
 * new nested structure. Both paths end with the structure in the get-only LogStructure property.
 * PayloadToString then hands that structure to MetricsLogger for formatting. The type and source
 * come from static fields shared by every instance.
 */
using System;
using Newtonsoft.Json;


namespace Dorlavex.InternalAnalytics.Logs
{
	/// <summary>
	/// Implements both log interfaces, so code that handles either kind of log can take it.
	/// Instances carry no organisation value. The only per-instance state is the structure in
	/// LogStructure. The type and source are class-wide, so every instance reports the same pair.
	/// </summary>
	public class JiraIssueFieldName : INoOrganisationEventLog, IEventLog
	{

		/// <summary>
		/// Static and writable, so one value serves every instance. GetLogType reads it on each
		/// call, so assigning a new value changes what all existing and future instances report.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.JIRA_ISSUE_FIELD_NAMES;
		/// <summary>
		/// Shared by all instances in the same way as LogType. GetSource returns whatever it holds
		/// when called, not a value captured when the instance was built.
		/// </summary>
		public static String Source = "Jira";

		/// <summary>
		/// Returns the static field instead of a per-instance copy. Two instances can therefore
		/// never report different types.
		/// </summary>
		public TypeEnum GetLogType() { return LogType; }
		/// <summary>
		/// Returns the static Source string in the same way as GetLogType. The result is identical
		/// across all instances at any given moment.
		/// </summary>
		public String GetSource() { return Source;  }

		/// <summary>
		/// Lets code that already has a filled structure wrap it as a log without spelling out
		/// every field. The structure is stored as given, with no copy and no null check. Later
		/// changes to the caller's object show up in this log's payload. A null argument leaves
		/// LogStructure null, and PayloadToString then passes null on to MetricsLogger.
		/// </summary>
		public JiraIssueFieldName(JiraIssueFieldNameStructure properties)
		{
			// Keeps the caller's reference itself. The caller and this log share one structure
			// from here on.
			this.LogStructure = properties;
		}

		/// <summary>
		/// Tells Newtonsoft.Json to build instances through this constructor rather than the one
		/// that takes a structure. Newtonsoft matches JSON property names to these parameter names
		/// without regard to case, so "customfield_10000" or "Customfield_10000" both fill
		/// customfield_10000. A name absent from the JSON leaves its parameter at null. Because
		/// every parameter is a string, a JSON number or boolean is converted to text, while a JSON
		/// object or array under one of these names cannot be read into it. JSON names with no
		/// matching parameter are not stored in the structure.
		/// </summary>
		[JsonConstructor]
		public JiraIssueFieldName (string aggregateprogress = null, string aggregatetimeestimate = null, string aggregatetimeoriginalestimate = null, string aggregatetimespent = null, string assignee = null, string components = null, string created = null, string creator = null, string customfield_10000 = null, string customfield_10001 = null, string customfield_10002 = null, string customfield_10003 = null, string customfield_10004 = null, string customfield_10005 = null, string customfield_10006 = null, string customfield_10007 = null, string customfield_10008 = null, string customfield_10009 = null, string customfield_10010 = null, string customfield_10014 = null, string customfield_10015 = null, string customfield_10016 = null, string customfield_10017 = null, string customfield_10018 = null, string customfield_10019 = null, string customfield_10020 = null, string customfield_10021 = null, string customfield_10022 = null, string customfield_10023 = null, string customfield_10024 = null, string customfield_10025 = null, string customfield_10026 = null, string customfield_10027 = null, string customfield_10028 = null, string customfield_10029 = null, string customfield_10031 = null, string customfield_10032 = null, string customfield_10033 = null, string customfield_10034 = null, string customfield_10038 = null, string customfield_10040 = null, string customfield_10042 = null, string customfield_10043 = null, string customfield_10044 = null, string customfield_10045 = null, string customfield_10046 = null, string customfield_10047 = null, string customfield_10048 = null, string customfield_10049 = null, string customfield_10050 = null, string customfield_10051 = null, string customfield_10052 = null, string customfield_10053 = null, string customfield_10054 = null, string customfield_10055 = null, string customfield_10057 = null, string customfield_10058 = null, string customfield_10059 = null, string customfield_10060 = null, string customfield_10061 = null, string customfield_10062 = null, string customfield_10063 = null, string customfield_10064 = null, string customfield_10065 = null, string customfield_10066 = null, string customfield_10067 = null, string customfield_10068 = null, string customfield_10069 = null, string customfield_10070 = null, string customfield_10071 = null, string customfield_10072 = null, string customfield_10073 = null, string customfield_10074 = null, string customfield_10075 = null, string customfield_10076 = null, string customfield_10082 = null, string customfield_10084 = null, string customfield_10085 = null, string customfield_10086 = null, string customfield_10087 = null, string customfield_10088 = null, string customfield_10089 = null, string customfield_10091 = null, string customfield_10094 = null, string customfield_10095 = null, string customfield_10098 = null, string customfield_10099 = null, string customfield_10100 = null, string customfield_10101 = null, string customfield_10102 = null, string customfield_10103 = null, string customfield_10104 = null, string customfield_10105 = null, string customfield_10106 = null, string customfield_10107 = null, string customfield_10108 = null, string customfield_10109 = null, string customfield_10110 = null, string customfield_10111 = null, string customfield_10112 = null, string customfield_10113 = null, string customfield_10114 = null, string customfield_10115 = null, string customfield_10116 = null, string customfield_10117 = null, string customfield_10118 = null, string customfield_10119 = null, string customfield_10120 = null, string customfield_10121 = null, string customfield_10122 = null, string customfield_10123 = null, string customfield_10124 = null, string customfield_10125 = null, string customfield_10126 = null, string customfield_10127 = null, string customfield_10131 = null, string customfield_10134 = null, string customfield_10136 = null, string customfield_10138 = null, string customfield_10139 = null, string customfield_10140 = null, string customfield_10141 = null, string customfield_10142 = null, string customfield_10144 = null, string customfield_10145 = null, string customfield_10146 = null, string customfield_10147 = null, string customfield_10148 = null, string customfield_10149 = null, string customfield_10150 = null, string customfield_10151 = null, string customfield_10152 = null, string customfield_10153 = null, string customfield_10154 = null, string customfield_10155 = null, string customfield_10156 = null, string customfield_10157 = null, string customfield_10158 = null, string customfield_10159 = null, string customfield_10160 = null, string customfield_10161 = null, string customfield_10162 = null, string customfield_10163 = null, string customfield_10164 = null, string customfield_10165 = null, string customfield_10166 = null, string customfield_10167 = null, string customfield_10168 = null, string customfield_10169 = null, string customfield_10170 = null, string customfield_10171 = null, string customfield_10172 = null, string customfield_10173 = null, string customfield_10174 = null, string customfield_10175 = null, string customfield_10176 = null, string customfield_10177 = null, string customfield_10178 = null, string customfield_10179 = null, string customfield_10180 = null, string customfield_10181 = null, string customfield_10182 = null, string customfield_10183 = null, string customfield_10184 = null, string customfield_10185 = null, string customfield_10186 = null, string customfield_10187 = null, string customfield_10188 = null, string customfield_10189 = null, string customfield_10190 = null, string customfield_10191 = null, string customfield_10192 = null, string customfield_10193 = null, string customfield_10194 = null, string customfield_10195 = null, string customfield_10196 = null, string customfield_10197 = null, string customfield_10198 = null, string customfield_10199 = null, string customfield_10200 = null, string customfield_10201 = null, string customfield_10202 = null, string customfield_10203 = null, string customfield_10204 = null, string customfield_10205 = null, string customfield_10206 = null, string customfield_10207 = null, string customfield_10208 = null, string customfield_10209 = null, string customfield_10210 = null, string customfield_10211 = null, string customfield_10212 = null, string customfield_10213 = null, string customfield_10214 = null, string customfield_10215 = null, string customfield_10216 = null, string customfield_10217 = null, string customfield_10218 = null, string customfield_10219 = null, string customfield_10220 = null, string customfield_10221 = null, string customfield_10223 = null, string customfield_10224 = null, string customfield_10225 = null, string customfield_10226 = null, string customfield_10227 = null, string customfield_10228 = null, string customfield_10229 = null, string customfield_10230 = null, string customfield_10231 = null, string customfield_10232 = null, string customfield_10233 = null, string customfield_10234 = null, string customfield_10235 = null, string customfield_10236 = null, string customfield_10237 = null, string customfield_10238 = null, string customfield_10239 = null, string customfield_10240 = null, string customfield_10241 = null, string customfield_10242 = null, string customfield_10244 = null, string customfield_10245 = null, string customfield_10246 = null, string customfield_10248 = null, string customfield_10249 = null, string customfield_10250 = null, string customfield_10251 = null, string customfield_10252 = null, string customfield_10253 = null, string customfield_10255 = null, string customfield_10256 = null, string customfield_10257 = null, string customfield_10258 = null, string customfield_10259 = null, string customfield_10260 = null, string customfield_10261 = null, string customfield_10263 = null, string customfield_10272 = null, string customfield_10273 = null, string customfield_10274 = null, string customfield_10276 = null, string customfield_10277 = null, string customfield_10278 = null, string customfield_10279 = null, string customfield_10280 = null, string customfield_10281 = null, string customfield_10282 = null, string customfield_10283 = null, string customfield_10284 = null, string description = null, string duedate = null, string environment = null, string fixVersions = null, string issuelinks = null, string issuetype = null, string labels = null, string lastViewed = null, string priority = null, string progress = null, string project = null, string reporter = null, string resolution = null, string resolutiondate = null, string security = null, string status = null, string statuscategorychangedate = null, string subtasks = null, string summary = null, string timeestimate = null, string timeoriginalestimate = null, string timespent = null, string updated = null, string versions = null, string votes = null, string watches = null, string workratio = null)
		{
			// Copies every parameter into a fresh structure, one initializer entry per parameter.
			// The parameter names, these entries and the nested class's properties must stay in
			// step. To add a field, add the optional parameter, the assignment here and the
			// property below. Leaving out the assignment compiles, but the JSON value is then
			// silently dropped. An instance built with no arguments gets a structure whose
			// properties are all null, never a null structure.
			this.LogStructure = new JiraIssueFieldNameStructure() {
				Aggregateprogress = aggregateprogress,
				Aggregatetimeestimate = aggregatetimeestimate,
				Aggregatetimeoriginalestimate = aggregatetimeoriginalestimate,
				Aggregatetimespent = aggregatetimespent,
				Assignee = assignee,
				Components = components,
				Created = created,
				Creator = creator,
				Customfield_10000 = customfield_10000,
				Customfield_10001 = customfield_10001,
				Customfield_10002 = customfield_10002,
				Customfield_10003 = customfield_10003,
				Customfield_10004 = customfield_10004,
				Customfield_10005 = customfield_10005,
				Customfield_10006 = customfield_10006,
				Customfield_10007 = customfield_10007,
				Customfield_10008 = customfield_10008,
				Customfield_10009 = customfield_10009,
				Customfield_10010 = customfield_10010,
				Customfield_10014 = customfield_10014,
				Customfield_10015 = customfield_10015,
				Customfield_10016 = customfield_10016,
				Customfield_10017 = customfield_10017,
				Customfield_10018 = customfield_10018,
				Customfield_10019 = customfield_10019,
				Customfield_10020 = customfield_10020,
				Customfield_10021 = customfield_10021,
				Customfield_10022 = customfield_10022,
				Customfield_10023 = customfield_10023,
				Customfield_10024 = customfield_10024,
				Customfield_10025 = customfield_10025,
				Customfield_10026 = customfield_10026,
				Customfield_10027 = customfield_10027,
				Customfield_10028 = customfield_10028,
				Customfield_10029 = customfield_10029,
				Customfield_10031 = customfield_10031,
				Customfield_10032 = customfield_10032,
				Customfield_10033 = customfield_10033,
				Customfield_10034 = customfield_10034,
				Customfield_10038 = customfield_10038,
				Customfield_10040 = customfield_10040,
				Customfield_10042 = customfield_10042,
				Customfield_10043 = customfield_10043,
				Customfield_10044 = customfield_10044,
				Customfield_10045 = customfield_10045,
				Customfield_10046 = customfield_10046,
				Customfield_10047 = customfield_10047,
				Customfield_10048 = customfield_10048,
				Customfield_10049 = customfield_10049,
				Customfield_10050 = customfield_10050,
				Customfield_10051 = customfield_10051,
				Customfield_10052 = customfield_10052,
				Customfield_10053 = customfield_10053,
				Customfield_10054 = customfield_10054,
				Customfield_10055 = customfield_10055,
				Customfield_10057 = customfield_10057,
				Customfield_10058 = customfield_10058,
				Customfield_10059 = customfield_10059,
				Customfield_10060 = customfield_10060,
				Customfield_10061 = customfield_10061,
				Customfield_10062 = customfield_10062,
				Customfield_10063 = customfield_10063,
				Customfield_10064 = customfield_10064,
				Customfield_10065 = customfield_10065,
				Customfield_10066 = customfield_10066,
				Customfield_10067 = customfield_10067,
				Customfield_10068 = customfield_10068,
				Customfield_10069 = customfield_10069,
				Customfield_10070 = customfield_10070,
				Customfield_10071 = customfield_10071,
				Customfield_10072 = customfield_10072,
				Customfield_10073 = customfield_10073,
				Customfield_10074 = customfield_10074,
				Customfield_10075 = customfield_10075,
				Customfield_10076 = customfield_10076,
				Customfield_10082 = customfield_10082,
				Customfield_10084 = customfield_10084,
				Customfield_10085 = customfield_10085,
				Customfield_10086 = customfield_10086,
				Customfield_10087 = customfield_10087,
				Customfield_10088 = customfield_10088,
				Customfield_10089 = customfield_10089,
				Customfield_10091 = customfield_10091,
				Customfield_10094 = customfield_10094,
				Customfield_10095 = customfield_10095,
				Customfield_10098 = customfield_10098,
				Customfield_10099 = customfield_10099,
				Customfield_10100 = customfield_10100,
				Customfield_10101 = customfield_10101,
				Customfield_10102 = customfield_10102,
				Customfield_10103 = customfield_10103,
				Customfield_10104 = customfield_10104,
				Customfield_10105 = customfield_10105,
				Customfield_10106 = customfield_10106,
				Customfield_10107 = customfield_10107,
				Customfield_10108 = customfield_10108,
				Customfield_10109 = customfield_10109,
				Customfield_10110 = customfield_10110,
				Customfield_10111 = customfield_10111,
				Customfield_10112 = customfield_10112,
				Customfield_10113 = customfield_10113,
				Customfield_10114 = customfield_10114,
				Customfield_10115 = customfield_10115,
				Customfield_10116 = customfield_10116,
				Customfield_10117 = customfield_10117,
				Customfield_10118 = customfield_10118,
				Customfield_10119 = customfield_10119,
				Customfield_10120 = customfield_10120,
				Customfield_10121 = customfield_10121,
				Customfield_10122 = customfield_10122,
				Customfield_10123 = customfield_10123,
				Customfield_10124 = customfield_10124,
				Customfield_10125 = customfield_10125,
				Customfield_10126 = customfield_10126,
				Customfield_10127 = customfield_10127,
				Customfield_10131 = customfield_10131,
				Customfield_10134 = customfield_10134,
				Customfield_10136 = customfield_10136,
				Customfield_10138 = customfield_10138,
				Customfield_10139 = customfield_10139,
				Customfield_10140 = customfield_10140,
				Customfield_10141 = customfield_10141,
				Customfield_10142 = customfield_10142,
				Customfield_10144 = customfield_10144,
				Customfield_10145 = customfield_10145,
				Customfield_10146 = customfield_10146,
				Customfield_10147 = customfield_10147,
				Customfield_10148 = customfield_10148,
				Customfield_10149 = customfield_10149,
				Customfield_10150 = customfield_10150,
				Customfield_10151 = customfield_10151,
				Customfield_10152 = customfield_10152,
				Customfield_10153 = customfield_10153,
				Customfield_10154 = customfield_10154,
				Customfield_10155 = customfield_10155,
				Customfield_10156 = customfield_10156,
				Customfield_10157 = customfield_10157,
				Customfield_10158 = customfield_10158,
				Customfield_10159 = customfield_10159,
				Customfield_10160 = customfield_10160,
				Customfield_10161 = customfield_10161,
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
				Customfield_10172 = customfield_10172,
				Customfield_10173 = customfield_10173,
				Customfield_10174 = customfield_10174,
				Customfield_10175 = customfield_10175,
				Customfield_10176 = customfield_10176,
				Customfield_10177 = customfield_10177,
				Customfield_10178 = customfield_10178,
				Customfield_10179 = customfield_10179,
				Customfield_10180 = customfield_10180,
				Customfield_10181 = customfield_10181,
				Customfield_10182 = customfield_10182,
				Customfield_10183 = customfield_10183,
				Customfield_10184 = customfield_10184,
				Customfield_10185 = customfield_10185,
				Customfield_10186 = customfield_10186,
				Customfield_10187 = customfield_10187,
				Customfield_10188 = customfield_10188,
				Customfield_10189 = customfield_10189,
				Customfield_10190 = customfield_10190,
				Customfield_10191 = customfield_10191,
				Customfield_10192 = customfield_10192,
				Customfield_10193 = customfield_10193,
				Customfield_10194 = customfield_10194,
				Customfield_10195 = customfield_10195,
				Customfield_10196 = customfield_10196,
				Customfield_10197 = customfield_10197,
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
				Customfield_10214 = customfield_10214,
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
				Customfield_10232 = customfield_10232,
				Customfield_10233 = customfield_10233,
				Customfield_10234 = customfield_10234,
				Customfield_10235 = customfield_10235,
				Customfield_10236 = customfield_10236,
				Customfield_10237 = customfield_10237,
				Customfield_10238 = customfield_10238,
				Customfield_10239 = customfield_10239,
				Customfield_10240 = customfield_10240,
				Customfield_10241 = customfield_10241,
				Customfield_10242 = customfield_10242,
				Customfield_10244 = customfield_10244,
				Customfield_10245 = customfield_10245,
				Customfield_10246 = customfield_10246,
				Customfield_10248 = customfield_10248,
				Customfield_10249 = customfield_10249,
				Customfield_10250 = customfield_10250,
				Customfield_10251 = customfield_10251,
				Customfield_10252 = customfield_10252,
				Customfield_10253 = customfield_10253,
				Customfield_10255 = customfield_10255,
				Customfield_10256 = customfield_10256,
				Customfield_10257 = customfield_10257,
				Customfield_10258 = customfield_10258,
				Customfield_10259 = customfield_10259,
				Customfield_10260 = customfield_10260,
				Customfield_10261 = customfield_10261,
				Customfield_10263 = customfield_10263,
				Customfield_10272 = customfield_10272,
				Customfield_10273 = customfield_10273,
				Customfield_10274 = customfield_10274,
				Customfield_10276 = customfield_10276,
				Customfield_10277 = customfield_10277,
				Customfield_10278 = customfield_10278,
				Customfield_10279 = customfield_10279,
				Customfield_10280 = customfield_10280,
				Customfield_10281 = customfield_10281,
				Customfield_10282 = customfield_10282,
				Customfield_10283 = customfield_10283,
				Customfield_10284 = customfield_10284,
				Description = description,
				Duedate = duedate,
				Environment = environment,
				FixVersions = fixVersions,
				Issuelinks = issuelinks,
				Issuetype = issuetype,
				Labels = labels,
				LastViewed = lastViewed,
				Priority = priority,
				Progress = progress,
				Project = project,
				Reporter = reporter,
				Resolution = resolution,
				Resolutiondate = resolutiondate,
				Security = security,
				Status = status,
				Statuscategorychangedate = statuscategorychangedate,
				Subtasks = subtasks,
				Summary = summary,
				Timeestimate = timeestimate,
				Timeoriginalestimate = timeoriginalestimate,
				Timespent = timespent,
				Updated = updated,
				Versions = versions,
				Votes = votes,
				Watches = watches,
				Workratio = workratio
			}
			;
		}

		/// <summary>
		/// Has no setter, so only the two constructors can set it. It is declared as the interface
		/// type, so code that wants a field such as Summary must cast to
		/// JiraIssueFieldNameStructure first. It is non-null after the JSON constructor, but the
		/// structure-taking constructor can leave it null.
		/// </summary>
		public ILogStructure LogStructure { get; }

		/// <summary>
		/// Produces the text form of the log by delegating entirely to MetricsLogger. The result
		/// depends only on the current contents of the structure. Changes made to its settable
		/// properties after construction appear in later calls.
		/// </summary>
		public string PayloadToString()
		{
			// Passes the inner structure rather than this wrapper. The text is built from the
			// field values alone, and LogType and Source are not part of what MetricsLogger
			// receives here.
			return MetricsLogger.PayloadToString(this.LogStructure);
		}

		/// <summary>
		/// Plain holder for the field values, nested so that its full name ties it to this log
		/// type. Every property is a public string with a public setter and defaults to null. Unset
		/// fields stay null rather than empty. It is the object that reaches MetricsLogger, so
		/// adding, renaming or removing a property here changes what PayloadToString formats. Any
		/// such change needs a matching edit to the JSON constructor.
		/// </summary>
		public class JiraIssueFieldNameStructure : ILogStructure
		{
			/// <summary>
			/// The four aggregate values sit first, ahead of the other fields, which are grouped by
			/// name in rough alphabetical order. Each holds whatever string arrived under the
			/// matching constructor parameter, or null if none did.
			/// </summary>
			public string Aggregateprogress { get; set; }
			public string Aggregatetimeestimate { get; set; }
			public string Aggregatetimeoriginalestimate { get; set; }
			public string Aggregatetimespent { get; set; }
			/// <summary>
			/// Assignee, Components, Created and Creator get their values the same way as the
			/// fields above. Each stays null unless the constructor received a value.
			/// </summary>
			public string Assignee { get; set; }
			public string Components { get; set; }
			public string Created { get; set; }
			public string Creator { get; set; }
			/// <summary>
			/// The custom fields are numbered but not contiguous. For example, 10010 is followed by
			/// 10014, and 10076 by 10082. A number is present only if the constructor has a
			/// parameter of the same name. A custom field that appears in incoming JSON but is
			/// missing from this list is not kept in the structure.
			/// </summary>
			public string Customfield_10000 { get; set; }
			public string Customfield_10001 { get; set; }
			public string Customfield_10002 { get; set; }
			public string Customfield_10003 { get; set; }
			public string Customfield_10004 { get; set; }
			public string Customfield_10005 { get; set; }
			public string Customfield_10006 { get; set; }
			public string Customfield_10007 { get; set; }
			public string Customfield_10008 { get; set; }
			public string Customfield_10009 { get; set; }
			public string Customfield_10010 { get; set; }
			public string Customfield_10014 { get; set; }
			public string Customfield_10015 { get; set; }
			public string Customfield_10016 { get; set; }
			public string Customfield_10017 { get; set; }
			public string Customfield_10018 { get; set; }
			public string Customfield_10019 { get; set; }
			public string Customfield_10020 { get; set; }
			public string Customfield_10021 { get; set; }
			public string Customfield_10022 { get; set; }
			public string Customfield_10023 { get; set; }
			public string Customfield_10024 { get; set; }
			public string Customfield_10025 { get; set; }
			public string Customfield_10026 { get; set; }
			public string Customfield_10027 { get; set; }
			public string Customfield_10028 { get; set; }
			public string Customfield_10029 { get; set; }
			/// <summary>
			/// The numbering skips 10030 here, and more gaps follow: 10035 to 10037, 10039, 10041
			/// and 10056. Keep each property and its constructor parameter paired when adding one
			/// of these.
			/// </summary>
			public string Customfield_10031 { get; set; }
			public string Customfield_10032 { get; set; }
			public string Customfield_10033 { get; set; }
			public string Customfield_10034 { get; set; }
			public string Customfield_10038 { get; set; }
			public string Customfield_10040 { get; set; }
			public string Customfield_10042 { get; set; }
			public string Customfield_10043 { get; set; }
			public string Customfield_10044 { get; set; }
			public string Customfield_10045 { get; set; }
			public string Customfield_10046 { get; set; }
			public string Customfield_10047 { get; set; }
			public string Customfield_10048 { get; set; }
			public string Customfield_10049 { get; set; }
			public string Customfield_10050 { get; set; }
			public string Customfield_10051 { get; set; }
			public string Customfield_10052 { get; set; }
			public string Customfield_10053 { get; set; }
			public string Customfield_10054 { get; set; }
			public string Customfield_10055 { get; set; }
			public string Customfield_10057 { get; set; }
			public string Customfield_10058 { get; set; }
			public string Customfield_10059 { get; set; }
			public string Customfield_10060 { get; set; }
			public string Customfield_10061 { get; set; }
			public string Customfield_10062 { get; set; }
			public string Customfield_10063 { get; set; }
			public string Customfield_10064 { get; set; }
			public string Customfield_10065 { get; set; }
			public string Customfield_10066 { get; set; }
			public string Customfield_10067 { get; set; }
			public string Customfield_10068 { get; set; }
			public string Customfield_10069 { get; set; }
			public string Customfield_10070 { get; set; }
			public string Customfield_10071 { get; set; }
			public string Customfield_10072 { get; set; }
			public string Customfield_10073 { get; set; }
			public string Customfield_10074 { get; set; }
			public string Customfield_10075 { get; set; }
			public string Customfield_10076 { get; set; }
			/// <summary>
			/// Gaps are wider in this stretch: 10083, 10090, 10092, 10093, 10096 and 10097 have no
			/// property. JSON keys for those numbers are not kept.
			/// </summary>
			public string Customfield_10082 { get; set; }
			public string Customfield_10084 { get; set; }
			public string Customfield_10085 { get; set; }
			public string Customfield_10086 { get; set; }
			public string Customfield_10087 { get; set; }
			public string Customfield_10088 { get; set; }
			public string Customfield_10089 { get; set; }
			public string Customfield_10091 { get; set; }
			public string Customfield_10094 { get; set; }
			public string Customfield_10095 { get; set; }
			public string Customfield_10098 { get; set; }
			public string Customfield_10099 { get; set; }
			/// <summary>
			/// This run from 10100 to 10127 is unbroken. After it, numbers are skipped again until
			/// 10131.
			/// </summary>
			public string Customfield_10100 { get; set; }
			public string Customfield_10101 { get; set; }
			public string Customfield_10102 { get; set; }
			public string Customfield_10103 { get; set; }
			public string Customfield_10104 { get; set; }
			public string Customfield_10105 { get; set; }
			public string Customfield_10106 { get; set; }
			public string Customfield_10107 { get; set; }
			public string Customfield_10108 { get; set; }
			public string Customfield_10109 { get; set; }
			public string Customfield_10110 { get; set; }
			public string Customfield_10111 { get; set; }
			public string Customfield_10112 { get; set; }
			public string Customfield_10113 { get; set; }
			public string Customfield_10114 { get; set; }
			public string Customfield_10115 { get; set; }
			public string Customfield_10116 { get; set; }
			public string Customfield_10117 { get; set; }
			public string Customfield_10118 { get; set; }
			public string Customfield_10119 { get; set; }
			public string Customfield_10120 { get; set; }
			public string Customfield_10121 { get; set; }
			public string Customfield_10122 { get; set; }
			public string Customfield_10123 { get; set; }
			public string Customfield_10124 { get; set; }
			public string Customfield_10125 { get; set; }
			public string Customfield_10126 { get; set; }
			public string Customfield_10127 { get; set; }
			/// <summary>
			/// 10128 to 10130, 10132, 10133, 10135, 10137 and 10143 are absent. The list resumes
			/// without gaps from 10144.
			/// </summary>
			public string Customfield_10131 { get; set; }
			public string Customfield_10134 { get; set; }
			public string Customfield_10136 { get; set; }
			public string Customfield_10138 { get; set; }
			public string Customfield_10139 { get; set; }
			public string Customfield_10140 { get; set; }
			public string Customfield_10141 { get; set; }
			public string Customfield_10142 { get; set; }
			public string Customfield_10144 { get; set; }
			public string Customfield_10145 { get; set; }
			public string Customfield_10146 { get; set; }
			public string Customfield_10147 { get; set; }
			public string Customfield_10148 { get; set; }
			public string Customfield_10149 { get; set; }
			public string Customfield_10150 { get; set; }
			public string Customfield_10151 { get; set; }
			public string Customfield_10152 { get; set; }
			public string Customfield_10153 { get; set; }
			public string Customfield_10154 { get; set; }
			public string Customfield_10155 { get; set; }
			public string Customfield_10156 { get; set; }
			public string Customfield_10157 { get; set; }
			public string Customfield_10158 { get; set; }
			public string Customfield_10159 { get; set; }
			public string Customfield_10160 { get; set; }
			public string Customfield_10161 { get; set; }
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
			public string Customfield_10172 { get; set; }
			public string Customfield_10173 { get; set; }
			public string Customfield_10174 { get; set; }
			public string Customfield_10175 { get; set; }
			public string Customfield_10176 { get; set; }
			public string Customfield_10177 { get; set; }
			public string Customfield_10178 { get; set; }
			public string Customfield_10179 { get; set; }
			public string Customfield_10180 { get; set; }
			public string Customfield_10181 { get; set; }
			public string Customfield_10182 { get; set; }
			public string Customfield_10183 { get; set; }
			public string Customfield_10184 { get; set; }
			public string Customfield_10185 { get; set; }
			public string Customfield_10186 { get; set; }
			public string Customfield_10187 { get; set; }
			public string Customfield_10188 { get; set; }
			public string Customfield_10189 { get; set; }
			public string Customfield_10190 { get; set; }
			public string Customfield_10191 { get; set; }
			public string Customfield_10192 { get; set; }
			public string Customfield_10193 { get; set; }
			public string Customfield_10194 { get; set; }
			public string Customfield_10195 { get; set; }
			public string Customfield_10196 { get; set; }
			public string Customfield_10197 { get; set; }
			public string Customfield_10198 { get; set; }
			public string Customfield_10199 { get; set; }
			public string Customfield_10200 { get; set; }
			public string Customfield_10201 { get; set; }
			public string Customfield_10202 { get; set; }
			public string Customfield_10203 { get; set; }
			public string Customfield_10204 { get; set; }
			public string Customfield_10205 { get; set; }
			public string Customfield_10206 { get; set; }
			public string Customfield_10207 { get; set; }
			public string Customfield_10208 { get; set; }
			public string Customfield_10209 { get; set; }
			public string Customfield_10210 { get; set; }
			public string Customfield_10211 { get; set; }
			public string Customfield_10212 { get; set; }
			public string Customfield_10213 { get; set; }
			public string Customfield_10214 { get; set; }
			public string Customfield_10215 { get; set; }
			public string Customfield_10216 { get; set; }
			public string Customfield_10217 { get; set; }
			public string Customfield_10218 { get; set; }
			public string Customfield_10219 { get; set; }
			public string Customfield_10220 { get; set; }
			public string Customfield_10221 { get; set; }
			/// <summary>
			/// 10222 is skipped here, and further on 10243, 10247, 10254 and 10262 are also absent.
			/// </summary>
			public string Customfield_10223 { get; set; }
			public string Customfield_10224 { get; set; }
			public string Customfield_10225 { get; set; }
			public string Customfield_10226 { get; set; }
			public string Customfield_10227 { get; set; }
			public string Customfield_10228 { get; set; }
			public string Customfield_10229 { get; set; }
			public string Customfield_10230 { get; set; }
			public string Customfield_10231 { get; set; }
			public string Customfield_10232 { get; set; }
			public string Customfield_10233 { get; set; }
			public string Customfield_10234 { get; set; }
			public string Customfield_10235 { get; set; }
			public string Customfield_10236 { get; set; }
			public string Customfield_10237 { get; set; }
			public string Customfield_10238 { get; set; }
			public string Customfield_10239 { get; set; }
			public string Customfield_10240 { get; set; }
			public string Customfield_10241 { get; set; }
			public string Customfield_10242 { get; set; }
			public string Customfield_10244 { get; set; }
			public string Customfield_10245 { get; set; }
			public string Customfield_10246 { get; set; }
			public string Customfield_10248 { get; set; }
			public string Customfield_10249 { get; set; }
			public string Customfield_10250 { get; set; }
			public string Customfield_10251 { get; set; }
			public string Customfield_10252 { get; set; }
			public string Customfield_10253 { get; set; }
			public string Customfield_10255 { get; set; }
			public string Customfield_10256 { get; set; }
			public string Customfield_10257 { get; set; }
			public string Customfield_10258 { get; set; }
			public string Customfield_10259 { get; set; }
			public string Customfield_10260 { get; set; }
			public string Customfield_10261 { get; set; }
			public string Customfield_10263 { get; set; }
			/// <summary>
			/// 10264 to 10271 and 10275 are missing. Customfield_10284 is the highest number held.
			/// </summary>
			public string Customfield_10272 { get; set; }
			public string Customfield_10273 { get; set; }
			public string Customfield_10274 { get; set; }
			public string Customfield_10276 { get; set; }
			public string Customfield_10277 { get; set; }
			public string Customfield_10278 { get; set; }
			public string Customfield_10279 { get; set; }
			public string Customfield_10280 { get; set; }
			public string Customfield_10281 { get; set; }
			public string Customfield_10282 { get; set; }
			public string Customfield_10283 { get; set; }
			public string Customfield_10284 { get; set; }
			/// <summary>
			/// The remaining built-in fields follow the custom ones. Like the rest, each is a
			/// string that stays null unless the constructor received it.
			/// </summary>
			public string Description { get; set; }
			public string Duedate { get; set; }
			public string Environment { get; set; }
			/// <summary>
			/// FixVersions also keeps the inner capital from its parameter fixVersions. It is
			/// filled by the case-insensitive match in the same way as LastViewed.
			/// </summary>
			public string FixVersions { get; set; }
			public string Issuelinks { get; set; }
			public string Issuetype { get; set; }
			public string Labels { get; set; }
			/// <summary>
			/// The property name is capitalised differently from the others (LastViewed rather than
			/// Lastviewed), following the parameter name lastViewed. Since the JSON constructor
			/// matches names without regard to case, either spelling in the JSON fills it.
			/// </summary>
			public string LastViewed { get; set; }
			public string Priority { get; set; }
			public string Progress { get; set; }
			public string Project { get; set; }
			public string Reporter { get; set; }
			public string Resolution { get; set; }
			public string Resolutiondate { get; set; }
			public string Security { get; set; }
			public string Status { get; set; }
			public string Statuscategorychangedate { get; set; }
			public string Subtasks { get; set; }
			public string Summary { get; set; }
			public string Timeestimate { get; set; }
			public string Timeoriginalestimate { get; set; }
			public string Timespent { get; set; }
			public string Updated { get; set; }
			public string Versions { get; set; }
			public string Votes { get; set; }
			public string Watches { get; set; }
			/// <summary>
			/// Last property. It is assigned as the final entry in the constructor's initializer,
			/// and any field added after it must be appended in both places.
			/// </summary>
			public string Workratio { get; set; }
		}

	}
}
