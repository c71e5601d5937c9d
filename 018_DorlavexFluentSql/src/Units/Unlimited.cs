/*
 * A single shared maximum-size marker, reached through Value, that renders as UNLIMITED and has no
 * children.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Units
{
    public class Unlimited : IMaxSize
    {
        private Unlimited()
        {
        }

        public string SQL => "UNLIMITED";
        public static Unlimited Value { get; } = new Unlimited();
        public IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
}
