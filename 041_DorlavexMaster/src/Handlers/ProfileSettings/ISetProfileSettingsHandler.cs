/*
 * Applies profile settings given as an enumerable and returns nothing.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Handlers.ProfileSettings
{
    public interface ISetProfileSettingsHandler
    {
        void SetSettings(IEnumerable<ProfileSetting> profileSettings);
    }
}
