/*
 * Represents one department name row as a DIMENSION_NAME_DEPARTMENT log with source "Excel". The
 * constructors fill a DimensionNamesDepartmentStructure, GetLogType and GetSource read the static
 * fields, and PayloadToString passes the structure to MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class DimensionNamesDepartment : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        public DimensionNamesDepartment(DimensionNamesDepartmentStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Called with no arguments, both DepartmentName and DepartmentTeam stay null. Values are
        /// stored as given, with no trimming or checks.
        /// </summary>
        public DimensionNamesDepartment(string departmentName = null, string departmentTeam = null)
        {
            LogStructure = new DimensionNamesDepartmentStructure
            {
                DepartmentName = departmentName,
                DepartmentTeam = departmentTeam
            };
        }


        public static TypeEnum LogType = TypeEnum.DIMENSION_NAME_DEPARTMENT;
        public static string Source = "Excel";
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }


        public class DimensionNamesDepartmentStructure : ILogStructure
        {
            public string DepartmentName { get; set; }
            public string DepartmentTeam { get; set; }
        }
    }
}
