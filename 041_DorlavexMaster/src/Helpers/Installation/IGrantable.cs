/*
 * Describes something that can be granted access: its login name and its write grants.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Sync.Entities;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Dorlavex.Master.Helpers.Installation
{
    public interface IGrantable
    {
        string LoginName { get; }
        IEnumerable<WriteGrant> WriteGrants { get; }
    }
}
