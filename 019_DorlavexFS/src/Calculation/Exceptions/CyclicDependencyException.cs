using System;
using System.Collections.Generic;

namespace Dorlavex.FS.Calculation.Exceptions
{
    /// <summary>
    /// Thrown by DAG; carries the identifiers of the offending vertices.
    /// </summary>
    public class CyclicDependencyException : Exception
    {
        public CyclicDependencyException(string message, ISet<string> cyclicDependencyIdentifiers) : base(message)
        {
            CyclicDependencyIdentifiers = cyclicDependencyIdentifiers;
        }

        public ISet<string> CyclicDependencyIdentifiers { get; }
    }
}
