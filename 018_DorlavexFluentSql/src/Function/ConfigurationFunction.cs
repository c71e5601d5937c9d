/*
 * Base for functions written without arguments; subclasses get an empty child list unless they
 * override it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
    public abstract class ConfigurationFunction : ScalarFunction
    {
        public override IEnumerable<ISQLElement> Children =>
            Enumerable.Empty<ISQLElement>();
    }
}
