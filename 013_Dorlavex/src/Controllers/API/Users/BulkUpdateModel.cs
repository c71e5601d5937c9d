/*
 * Defines the request body for a bulk user update: the IDs of the target users plus one optional
 * value per setting. Value-type settings are nullable, so each one can be left out of a request.
 * Folders, integrations, periods and restrictions arrive as dictionaries keyed by string.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Script.Serialization;
using Autofac;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using Shared.Extensions;

namespace Dorlavex.Controllers.API.Users
{
    public class BulkUpdateModel
    {
        public int? ChartRowLimit { get; set; }
        public bool? CrmLicence { get; set; }
        public bool? AccountLocked { get; set; }

        public bool? DetailedLogs { get; set; }

        /// <summary>
        /// With ConvertEmptyStringToNull off, model binding that honours the attribute keeps an
        /// empty string as empty. A sent empty value then stays distinct from an absent (null) one,
        /// and the same holds for each string marked this way below.
        /// </summary>
        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string DynamicLogoPath { get; set; }

        public Dictionary<string, bool> Folders { get; set; }

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Group { get; set; }

        public Dictionary<string, bool> Integrations { get; set; }
        public bool? IsLDAPAuthenticated { get; set; }

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Language { get; set; }

        public Dictionary<string, int> Periods { get; set; }
        public string DorlavexLicence { get; set; }

        public int? Profile { get; set; }

        public int? HomeDashboardID { get; set; }
        public bool? RebatesLicence { get; set; }

        public Dictionary<string, string> Restrictions { get; set; }

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string RestrictionChanges { get; set; }

        public bool? ShowSplash { get; set; }

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Team { get; set; }

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Territory { get; set; }

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Timezone { get; set; }

        public int? TranCount { get; set; }

        /// <summary>
        /// The IDs are read and written through the global identifier list converter typed on
        /// UserId, not as a bare JSON array of integers.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public List<int> UserIDs { get; set; }
    }
}
