/*
 * Describes a login by name together with the table-level permissions to apply to it.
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
