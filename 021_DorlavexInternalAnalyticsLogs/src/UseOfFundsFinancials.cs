/*
 * Wraps one use-of-funds financials row as a log record of type USE_OF_FUNDS_FINANCIALS from
 * source "Excel". Its nested structure carries fourteen text fields, the most of any of these log
 * records, running from Division and FundsSource through GlAccount and Name to a date and a
 * quantity. The constructors fill the structure, and PayloadToString passes it to
 * MetricsLogger.PayloadToString.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs 
{
    public class UseOfFundsFinancials : INoOrganisationEventLog
    {
        public TypeEnum GetLogType() { return LogType; }

        public string GetSource() { return Source; }

        /// <summary>
        /// Every member is a string, including FinancialsQuantity and FinancialsDate, so no numeric
        /// or date check happens on the way in.
        /// </summary>
        public class UseOfFundsFinancialsStructure : ILogStructure
        {
            public string Division { get; set; }

            public string FundsSource { get; set; }      

            public string TdgGrp { get; set; }

            public string Department { get; set; }

            public string Partner { get; set; }

            public string Product { get; set; }

            public string SubAccount { get; set; }

            public string PartnerType { get; set; }

            public string Left2 { get; set; }

            public string Left3 { get; set; }

            public string GlAccount { get; set; }

            public string Name { get; set; }

            public string FinancialsDate { get; set; }

            public string FinancialsQuantity { get; set; }


        }

        /// <summary>
        /// Stores the structure as given; nothing is copied, defaulted or validated.
        /// </summary>
        public UseOfFundsFinancials(UseOfFundsFinancialsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Takes fourteen optional strings. A positional call that skips one shifts every later
        /// value, so setting only a few works best with named arguments, as in new
        /// UseOfFundsFinancials(division: "D1", glAccount: "4000").
        /// </summary>
        public UseOfFundsFinancials(string division = null, string fundsSource = null, string tdgGrp = null, string department = null, string partner = null, string product = null, string subAccount = null, string partnerType = null, string left2 = null, string left3 = null, string glAccount = null, string name = null, string financialsDate = null, string financialsQuantity = null)
        {

            LogStructure = new UseOfFundsFinancialsStructure
            {
                Division = division,
                FundsSource = fundsSource,
                TdgGrp = tdgGrp,
                Department = department,
                Partner = partner,
                Product = product,
                SubAccount = subAccount,
                PartnerType = partnerType,
                Left2 = left2,
                Left3 = left3,
                GlAccount = glAccount,
                Name = name,
                FinancialsDate = financialsDate,
                FinancialsQuantity = financialsQuantity,

            };
        }

        public ILogStructure LogStructure { get; }
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

        /// <summary>
        /// This static tag is shared by all instances, and GetLogType returns it unchanged.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.USE_OF_FUNDS_FINANCIALS;

        public static string Source = "Excel";

    }
}
