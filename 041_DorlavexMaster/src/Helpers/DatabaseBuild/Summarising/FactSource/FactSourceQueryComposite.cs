using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    /// <summary>
    /// A component made of other components: its queries are those of its parts, in the order the
    /// parts were added.
    /// </summary>
    internal abstract class FactSourceQueryComposite : IFactSourceQueryComponent
    {
        private readonly List<IFactSourceQueryComponent> _components = new List<IFactSourceQueryComponent>();

        protected void Add(IFactSourceQueryComponent component)
        {
            _components.Add(component);
        }

        public IEnumerable<IFactSourceQuery> GetQueries(IFactSourceQueryFactory summarisationQueryFactory)
        {
            return _components.SelectMany(component => component.GetQueries(summarisationQueryFactory)).ToList();
        }
    }
}
