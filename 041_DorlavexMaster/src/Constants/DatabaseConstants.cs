/*
 * Names the per-database setting keys, the defaults given to a new database and the settings kept
 * hidden. Settings are name and value strings, with flags written as "True" or "False". Database
 * type names are also kept here, and the default type is null.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Constants
{
    public static class DatabaseSettings
    {
        public const string USE_AB_SWAP_METHOD = "UseABSwapMethod";
        public const string HIDE_TOTAL = "HideTotal";
        public const string DEFAULT_MONTH_TO_DATE = "DefaultMonthToDate";
        public const string SHOW_NET_ZERO = "ShowNetZero";
        public const string DEFAULT_RESTRICTION = "DefaultSplit";

        public const string MAX_DATA_SIZE_GB = "MaxDataSizeGB";
        public const string MAX_LOG_SIZE_GB = "MaxLogSizeGB";
        public const string MDFPATH = "MDFPath";
        public const string LDFPATH = "LDFPath";

        /// <summary>
        /// This is the shared starting value of both size limit settings.
        /// </summary>
        private const string DEFAULT_SIZE_AMOUNT = "0";

        public const string ENABLED_SETTING_VALUE = "True";
        private const string DISABLED_SETTING_VALUE = "False";

        // Default values for new database settings
        public static readonly IEnumerable<Helpers.Settings.ISetting> s_defaultDatabaseSettings =
            new List<Helpers.Settings.ISetting>()
            {
                new Models.Setting()
                {
                    // A/B swap is the only setting enabled by default; the three other flags start
                    // as "False" and both size limits start as "0".
                    Name = USE_AB_SWAP_METHOD,
                    Value = ENABLED_SETTING_VALUE
                },
                new Models.Setting()
                {
                    Name = HIDE_TOTAL,
                    Value = DISABLED_SETTING_VALUE
                },
                new Models.Setting()
                {
                    Name = DEFAULT_MONTH_TO_DATE,
                    Value = DISABLED_SETTING_VALUE
                },
                new Models.Setting()
                {
                    Name = SHOW_NET_ZERO,
                    Value = DISABLED_SETTING_VALUE
                },
                new Models.Setting()
                {
                    Name = MAX_DATA_SIZE_GB,
                    Value = DEFAULT_SIZE_AMOUNT
                },
                new Models.Setting()
                {
                    Name = MAX_LOG_SIZE_GB,
                    Value = DEFAULT_SIZE_AMOUNT
                },
            };

        /// <summary>
        /// Holds nine names: all six defaulted settings plus the MDF path, LDF path and
        /// DefaultSplit keys, which get no default value.
        /// </summary>
        public static IReadOnlyCollection<string> s_hiddenSettings = new HashSet<string>()
            {
                DEFAULT_MONTH_TO_DATE,
                MDFPATH,
                LDFPATH,
                MAX_DATA_SIZE_GB,
                MAX_LOG_SIZE_GB,
                DEFAULT_RESTRICTION,
                SHOW_NET_ZERO,
                HIDE_TOTAL,
                USE_AB_SWAP_METHOD,
            };
    }

    internal class DatabaseConstants
    {
        public struct Type
        {
            /// <summary>
            /// A null type string stands for the default database type, as opposed to Finance.
            /// </summary>
            public const string DEFAULT = null;
            public const string FINANCE = "Finance";
        }
    }
}
