using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    /// <summary>Represents a component that can provide IFactSourceQueries which fetch and manipulate data from a FactSource.</summary>
    internal interface IFactSourceQueryComponent
    {
        /// <summary>Gets an IEnumerable of IFactSourceQueries which fetch and manipulate data from a FactSource.</summary>
        /// <param name="summarisationQueryFactory">Factory able to create IFactSourceQueries.</param>
        IEnumerable<IFactSourceQuery> GetQueries(IFactSourceQueryFactory summarisationQueryFactory);
    }
}
