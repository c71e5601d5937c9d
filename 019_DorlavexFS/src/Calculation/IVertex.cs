using System.Collections.Generic;

namespace Dorlavex.FS.Calculation
{
    /// <summary>
    /// A node of the calculation graph: found by its identifier, pointing at the identifiers it depends on.
    /// </summary>
    public interface IVertex
    {
        string Identifier { get; }

        IList<string> DependencyIdentifiers { get; }
    }
}
