using System.Collections.Generic;

namespace Dorlavex.Sync.Client
{
    /// <summary>
    /// Something that holds its own parameter list (a data source, an iteration).
    /// </summary>
    public interface IWithParameters
    {
        List<Parameter> Parameters { get; }
    }
}
