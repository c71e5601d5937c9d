/*
 * Holds a user's style flags and reads them from the JSON stored in that user's
 * UserFSStylePreference setting. When the setting is missing, or its JSON cannot be deserialized,
 * Retrieve returns an instance with the property defaults shown here.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Values;

namespace Dorlavex.Master.Settings.TypedValues;

public class FSUserStyleSettings
{
    public bool bold { get; set; } = false;

    public bool redNegatives { get; set; } = false;

    public bool redGreenPercentVariances { get; set; } = true;

    public int version { get; set; } = 1;

    /// <summary>
    /// Not intended for general use, should only be called through <see cref="IFSUserStyleSetting.TypedValue"/>
    /// </summary>
    public static FSUserStyleSettings Retrieve(IUserSettingRepository userSettingRepository, int userId)
    {
        // Takes the first setting whose name matches exactly, using a case-sensitive comparison.
        var json = userSettingRepository.GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(userId))
            .FirstOrDefault(setting => setting.Name == "UserFSStylePreference")
            ?.Value;

        if(json == null)
        {
            return new FSUserStyleSettings();
        }

        return UserStyleSettings(json);
    }

    private static FSUserStyleSettings UserStyleSettings(string json)
    {
        try
        {
            // Any JSON property that this class lacks throws here, and the catch turns that into
            // defaults. For example, {"bold":true,"italic":true} gives bold false.
            var deserializeSettings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error };
            return JsonConvert.DeserializeObject<FSUserStyleSettings>(json, deserializeSettings);
        }
        catch (Exception)
        {
            return new FSUserStyleSettings();
        }
    }
}
