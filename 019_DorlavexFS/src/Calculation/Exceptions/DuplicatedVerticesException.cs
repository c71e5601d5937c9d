using System;
using System.Collections.Generic;

namespace Dorlavex.FS.Calculation.Exceptions
{
    /// <summary>
    /// Thrown by DAG; carries the identifiers of the offending vertices.
    /// </summary>
    public class DuplicatedVerticesException : Exception
    {
        public DuplicatedVerticesException(string message, ISet<string> duplicatedIdentifiers) : base(message)
        {
            DuplicatedIdentifiers = duplicatedIdentifiers;
        }

        public ISet<string> DuplicatedIdentifiers { get; }
    }
}
