/*
 * Window method rendering NTILE with the group-count expression as its sole argument and only
 * child. An expression whose SQL is 4 gives "NTILE(4)".
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    internal class NTileMethod : WindowMethod
    {
        private readonly SQLExpression _groups;

        public NTileMethod(SQLExpression groups)
        {
            _groups = groups;
        }

        public override string SQL => "NTILE(" + _groups.SQL + ")";

        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _groups;
            }
        }
    }
}
