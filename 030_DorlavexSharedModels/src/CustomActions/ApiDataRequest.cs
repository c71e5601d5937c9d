/*
 * Holds the settings for a URL request (headers, timeout, optional basic credentials and
 * data-mapping options), and ApiDataResponse pairs a response body with a DataTable. The
 * ISyncItemsAPI append, increment and snapshot overloads accept this request in place of a
 * DataTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.SharedModels.CustomActions
{
    public class ApiDataRequest
    {
        #region Unauthenticated request

        [Required]
        public string URL { get; set; }
        public List<IHeader> Headers { get; set; } = new List<IHeader>();
        /// <summary>
        /// Nullable, with a five-minute default set at construction.
        /// </summary>
        public TimeSpan? Timeout { get; set; } = TimeSpan.FromMinutes(5);

        #endregion

        #region Authenticated request

        public BasicAuthentication AuthenticationMethod { get; set; }

        #endregion

        #region Data mapping

        public string PathToCollection { get; set; }
        public string ColumnNameDelimiter { get; set; } = "_";
        /// <summary>
        /// The two handling enums are not initialised here, so both default to Ignore (0).
        /// </summary>
        public ArrayValueHandling ArrayValueHandling { get; set; }
        public string ArrayValueHandlingDelimiter { get; set; } = ";";
        public ObjectValueHandling ObjectValueHandling { get; set; }

        #endregion
    }

    public class ApiDataResponse
    {
        public string ResponseBody { get; set; }

        public System.Data.DataTable DataTable { get; set; }
    }

    /// <summary>
    /// Explicit member values keep the stored numbers fixed even if members are reordered.
    /// </summary>
    public enum ArrayValueHandling
    {
        Ignore = 0,
        Split = 1,
        DelimiterSeparated = 2,
        JSON = 3
    }

    public enum ObjectValueHandling
    {
        Ignore = 0,
        Split = 1,
        JSON = 2
    }
}
