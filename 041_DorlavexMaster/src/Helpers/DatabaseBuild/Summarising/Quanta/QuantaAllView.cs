using System;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Quanta
{
    /// <summary>
    /// The Quanta_All view: every row of Quanta, and of QuantaB when asked, with all period
    /// indexes, dimensions, measures and properties.
    /// </summary>
    internal class QuantaAllView : FactSourceQueryComposite
    {
        public QuantaAllView(IQueryComponentsProvider queryComponentsProvider)
        {
            QueryComponentsProvider = queryComponentsProvider ?? throw new ArgumentNullException(nameof(queryComponentsProvider));
        }

        public Identifier Name { get; } = "Quanta_All";

        private IQueryComponentsProvider QueryComponentsProvider { get; }

        public QuantaAllView LoadComponents(bool includeQuantaBInViews)
        {
            foreach (var component in QueryComponentsProvider.GetForQuantaAll(includeQuantaBInViews))
            {
                Add(component);
            }

            return this;
        }
    }
}
