/*
 * Base for date and time functions; they report no child elements unless a subclass overrides
 * Children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
    public abstract class DateAndTimeFunction : ScalarFunction
    {
        public override IEnumerable<ISQLElement> Children =>
            Enumerable.Empty<ISQLElement>();
    }
}
