/*
 * Pairs a login name with its sequence of Permission entries.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Installation
{
    public interface IPermissible
    {
        string LoginName { get; }
        IEnumerable<Permission> Permissions { get; }
    }
}
