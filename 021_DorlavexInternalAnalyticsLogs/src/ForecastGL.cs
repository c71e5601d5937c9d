/*
 * Carries one general ledger forecast row as a FORECAST_GL log with source "Excel". The row
 * records the file it came from, a funds source, dimension codes, two fields named Left2 and
 * Left3, a GL account with its name, and one dated quantity. A caller supplies a ready
 * ForecastGLStructure or fifteen optional strings. GetLogType and GetSource read the static
 * fields, and PayloadToString defers to MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class ForecastGL : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public ForecastGL(ForecastGLStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All fifteen parameters default to null. Left2 and Left3 sit between PartnerType and
        /// GlAccount, so positional calls must keep that order. FinancialsDate and
        /// FinancialsQuantity are stored as text with no parsing.
        /// </summary>
        public ForecastGL(string filename = null, string fundsSource = null, string division = null,
            string tdgGrp = null, string department = null, string partner = null, string product = null,
            string subAccount = null, string partnerType = null, string left2 = null, string left3 = null,
            string glAccount = null, string name = null, string financialsDate = null, string financialsQuantity = null)
        {
            // Each argument lands in the property of the same name, and Filename is copied as
            // given.
            LogStructure = new ForecastGLStructure
            {
                Filename = filename,
                FundsSource = fundsSource,
                Division = division,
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
                FinancialsQuantity = financialsQuantity
            };
        }


        public static TypeEnum LogType = TypeEnum.FORECAST_GL;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// All fields are settable strings. The structure can be changed after construction, and
        /// its values at PayloadToString time are what get passed on.
        /// </summary>
        public class ForecastGLStructure : ILogStructure
        {
            public string Filename { get; set; }
            public string FundsSource { get; set; }
            public string Division { get; set; }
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
    }
}
