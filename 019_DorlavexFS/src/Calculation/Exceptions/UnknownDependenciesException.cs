using System;
using System.Collections.Generic;

namespace Dorlavex.FS.Calculation.Exceptions
{
    /// <summary>
    /// Thrown by DAG; carries the identifiers of the offending vertices.
    /// </summary>
    public class UnknownDependenciesException : Exception
    {
        public UnknownDependenciesException(string message, ISet<string> unknownDependencyIdentifiers) : base(message)
        {
            UnknownDependencyIdentifiers = unknownDependencyIdentifiers;
        }

        public ISet<string> UnknownDependencyIdentifiers { get; }
    }
}
