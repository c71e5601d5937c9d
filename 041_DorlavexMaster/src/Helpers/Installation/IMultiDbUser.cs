using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Installation
{
    /// <summary>
    /// A login granted access to several databases, optionally read-only.
    /// </summary>
    public interface IMultiDbUser
    {
        string LoginName { get; }
        IEnumerable<string> PermittedDatabases { get; }
        bool IsReadOnly { get; }
    }
}
