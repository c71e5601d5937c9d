/*
 * Doubles every single quote so the value can sit inside a SQL string literal; for example, it's
 * becomes it''s.
 */
using System;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities
{
    public class EntitySelectionPopulaterHelper
    {
        public static string EscapeSpecialCharForSql(string link)
        {
            return link.Replace("\'", "\'\'");
        }       
    }
}
