/*
 * Extends the setting context and user purging with cloning a setting to a destination user, plus
 * WithoutAuth_ variants for create, lookup, global value and per-user listing.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.Internal.Interfaces;

internal interface IInternalSettingContext : ISettingContext, IUserPurgeable
{
    void Clone(Setting toClone, int destinationUser);
    void WithoutAuth_Create(Setting model);
    Setting WithoutAuth_GetByNameAndUniqueValue(string name, string value);
    string WithoutAuth_GetGlobalValue(string name);
    IEnumerable<Setting> WithoutAuth_GetAllForUser(int userId);
}
