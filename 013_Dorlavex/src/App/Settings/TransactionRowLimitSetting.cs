/*
 * Reads the TranCount row limit as an int, letting a user's own value override the global master
 * value.
 */
using System;
using Dorlavex.Master.Models;
using Dorlavex.Master.Settings;

namespace Dorlavex.App.Settings
{
    public class TransactionRowLimitSetting : UserOverridableMasterSetting<int>
    {
        private const int DEFAULT_VALUE = 10000;
        private static readonly string DEFAULT_VALUE_STRING = DEFAULT_VALUE.ToString();

        public TransactionRowLimitSetting(ISettingValueRepository masterSettingsRepository) : base(masterSettingsRepository,"TranCount")
        {
        }

        public TransactionRowLimitSetting(AppContext appContext) : this(appContext.Master.BaseSettings)
        {
        }

        public override int TypedValue
        {
            get
            {
                // A null or non-numeric value, such as "10k", falls back to 10000.
                if (!int.TryParse(Value, out int val)) return DEFAULT_VALUE;

                return val;
            }
        }

        /// <summary>
        /// Gives the same default as text.
        /// </summary>
        protected override string DefaultValue => DEFAULT_VALUE_STRING;
    }
}
