/*
 * Carries one GL allocation mapping row as a GL_ALLOCATION_CATEGORIES_NEW log with source "Excel".
 * The row links a subaccount and its name to a cash flow category and to three numbered category
 * levels, each given as a number and name pair. A constructor sets LogStructure once, and the
 * interface methods read static type and source and pass the structure to
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class GLAllocationCategoryNew : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public GLAllocationCategoryNew(GLAllocationCategoryNewStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// There are ten optional strings, and omitted ones stay null. The category numbers are
        /// strings, so a value such as "007" keeps its leading zeros. Nothing checks that a number
        /// and its name belong together.
        /// </summary>
        public GLAllocationCategoryNew(string subaccount = null, string subaccountName = null,
            string cfCategoryNumber = null,
            string cashFlowCategory = null, string newCategory1Number = null, string newCategory1Name = null,
            string newCategory2Number = null, string newCategory2Name = null, string newCategory3Number = null,
            string newCategory3Name = null)
        {
            // The parameters fill the three levels in order 1, 2, 3. Each level's number and name
            // are set from separate arguments.
            LogStructure = new GLAllocationCategoryNewStructure
            {
                Subaccount = subaccount,
                SubaccountName = subaccountName,
                CfCategoryNumber = cfCategoryNumber,
                CashFlowCategory = cashFlowCategory,
                NewCategory1Number = newCategory1Number,
                NewCategory1Name = newCategory1Name,
                NewCategory2Number = newCategory2Number,
                NewCategory2Name = newCategory2Name,
                NewCategory3Number = newCategory3Number,
                NewCategory3Name = newCategory3Name
            };
        }


        public static TypeEnum LogType = TypeEnum.GL_ALLOCATION_CATEGORIES_NEW;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        /// <summary>
        /// The fields are plain settable strings, read through LogStructure after a cast to this
        /// type.
        /// </summary>
        public class GLAllocationCategoryNewStructure : ILogStructure
        {
            public string Subaccount { get; set; }
            public string SubaccountName { get; set; }
            public string CfCategoryNumber { get; set; }
            public string CashFlowCategory { get; set; }
            public string NewCategory1Number { get; set; }
            public string NewCategory1Name { get; set; }
            public string NewCategory2Number { get; set; }
            public string NewCategory2Name { get; set; }
            public string NewCategory3Number { get; set; }
            public string NewCategory3Name { get; set; }
        }
    }
}
