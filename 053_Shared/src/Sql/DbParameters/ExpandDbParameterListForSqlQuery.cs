using System.Collections.Generic;
using Shared.CQS;

namespace Shared.Sql.DbParameters
{
    /// <summary>
    /// SQL holding one placeholder (e.g. "@names" in "... IN (@names)") and the values it stands for.
    /// </summary>
    public class ExpandDbParameterListForSqlQuery<T> : IQuery<ExpandDbParameterListForSqlResponse>
    {
        public string InitialSql { get; set; }
        public List<T> Values { get; set; }
        public string PlaceholderName { get; set; }
    }
}
