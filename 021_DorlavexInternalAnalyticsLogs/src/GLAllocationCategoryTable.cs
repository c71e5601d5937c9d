/*
 * Carries one row of a GL allocation category table as a GL_ALLOCATION_CATEGORY_TABLE log with
 * source "Excel". The row holds a subaccount with its code and name, an old category pair, an fs
 * category, three numbered category levels, and team, classification and cash flow text. A caller
 * supplies a ready structure or fifteen optional strings. Type and source come from static fields,
 * and payload text comes from MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class GLAllocationCategoryTable : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public GLAllocationCategoryTable(GLAllocationCategoryTableStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// All fifteen parameters default to null. Subaccount and Code are separate values, and
        /// Cashflow here is a single field, unlike the number and name pair in
        /// GLAllocationCategoryNew. Numbers kept as text retain their exact form, so "10" and "010"
        /// stay distinct.
        /// </summary>
        public GLAllocationCategoryTable(string subaccount = null, string code = null, string name = null,
            string oldCategoryNumber = null,
            string oldCategoryName = null, string fsCategory = null, string category1Number = null,
            string category1Name = null, string category2Number = null, string category2Name = null,
            string category3Number = null, string category3Name = null, string team = null,
            string classification = null, string cashflow = null)
        {
            // Each parameter is copied into the property of the same name. The old category pair
            // and the three new levels are set independently, so a row may carry any mix of them.
            LogStructure = new GLAllocationCategoryTableStructure
            {
                Subaccount = subaccount,
                Code = code,
                Name = name,
                OldCategoryNumber = oldCategoryNumber,
                OldCategoryName = oldCategoryName,
                FsCategory = fsCategory,
                Category1Number = category1Number,
                Category1Name = category1Name,
                Category2Number = category2Number,
                Category2Name = category2Name,
                Category3Number = category3Number,
                Category3Name = category3Name,
                Team = team,
                Classification = classification,
                Cashflow = cashflow
            };
        }


        /// <summary>
        /// This is static and shared across instances. GetLogType returns its current value, and
        /// likewise GetSource returns Source.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.GL_ALLOCATION_CATEGORY_TABLE;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// Every field has a public setter and no checks. The state of this object when
        /// PayloadToString runs is what MetricsLogger.PayloadToString receives.
        /// </summary>
        public class GLAllocationCategoryTableStructure : ILogStructure
        {
            public string Subaccount { get; set; }
            public string Code { get; set; }
            public string Name { get; set; }
            public string OldCategoryNumber { get; set; }
            public string OldCategoryName { get; set; }
            public string FsCategory { get; set; }
            public string Category1Number { get; set; }
            public string Category1Name { get; set; }
            public string Category2Number { get; set; }
            public string Category2Name { get; set; }
            public string Category3Number { get; set; }
            public string Category3Name { get; set; }
            public string Team { get; set; }
            public string Classification { get; set; }
            public string Cashflow { get; set; }
        }
    }
}
