/*
 * One part of a partial interface, exposing a login name and a read-only flag.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.Installation
{
    public partial interface IMultiDbUser
    {
        string LoginName { get; }
        bool IsReadOnly { get; }
    }
}
