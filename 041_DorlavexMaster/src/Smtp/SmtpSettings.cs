using Dorlavex.Master.Repositories;
using Shared.Email;

namespace Dorlavex.Master.Smtp;
/// <summary>
/// All of these properties can be set only to be retrieved back below, or they can be set once and they will
/// be saved to the database
/// </summary>
public class SmtpSettings : ISmtpSettings
{
    /// <summary>
    /// These fields stay null when unset, so the getters below can fall back to other values.
    /// </summary>
    protected string fromAddress;
    protected string fromName;

    public SmtpSettings() { }

    public SmtpSettings(ISystemSettingRepository systemSettingRepository)
    {
        Server = systemSettingRepository.SMTP_Server;
        Username = systemSettingRepository.SMTP_Username;
        Password = systemSettingRepository.SMTP_Password;
        Port = systemSettingRepository.SMTP_Port;
        Ssl = systemSettingRepository.SMTP_SSL;
        FromName = systemSettingRepository.SMTP_From_Name;
        FromAddress = systemSettingRepository.SMTP_From_Address;
        UseLegacySmtpLibrary = systemSettingRepository.Legacy_SMTP;
    }

    /// <summary>
    /// Copies through the getters, so any fallbacks become fixed. For example, a source with only
    /// Username set gives a copy whose FromAddress and FromName hold that username, and these no
    /// longer follow later changes to Username.
    /// </summary>
    public SmtpSettings(SmtpSettings otherSettings)
    {
        Server = otherSettings.Server;
        Username = otherSettings.Username;
        Password = otherSettings.Password;
        Port = otherSettings.Port;
        Ssl = otherSettings.Ssl;
        FromName = otherSettings.FromName;
        FromAddress = otherSettings.FromAddress;
        UseLegacySmtpLibrary = otherSettings.UseLegacySmtpLibrary;
    }

    public SmtpSettings(string server, string username, string password, int port, bool ssl = true, string fromName = null, string fromAddress = null, bool useLegacySmtpLibrary = false)
    {
        Server = server;
        Username = username;
        Password = password;
        Port = port;
        Ssl = ssl;
        FromName = fromName;
        FromAddress = fromAddress;
        UseLegacySmtpLibrary = useLegacySmtpLibrary;
    }

    /// <summary>
    /// This will default to the same value as Username, but can be overriden without affecting the Username value
    /// </summary>
    public virtual string FromAddress
    {
        // A whitespace-only value counts as unset.
        get => !string.IsNullOrWhiteSpace(fromAddress) ? fromAddress : Username;
        set => fromAddress = value;
    }

    /// <summary>
    /// This will default to using FromAddress if not set, but can be overriden without affecting the FromAddress value
    /// </summary>
    public virtual string FromName
    {
        // Chains through FromAddress, which may itself fall back to Username. With only Username
        // set, all three resolve to the same string.
        get => !string.IsNullOrWhiteSpace(fromName) ? fromName : FromAddress;
        set => fromName = value;
    }

    /// <summary>
    /// Because of the fallbacks, this is true whenever Username is set, even if no from details
    /// were given.
    /// </summary>
    public virtual bool HasFromDetails => !string.IsNullOrWhiteSpace(FromAddress) && !string.IsNullOrWhiteSpace(FromName);

    public virtual bool HasReplyToDetails => !string.IsNullOrWhiteSpace(ReplyToAddress) && !string.IsNullOrWhiteSpace(ReplyToName);

    /// <summary>
    /// Either Username or FromAddress is enough. FromAddress falls back to Username, so the second
    /// check only matters for an explicitly set address.
    /// </summary>
    public bool IsValid => !string.IsNullOrWhiteSpace(Server) && Port != 0 && (!string.IsNullOrWhiteSpace(Username) || !string.IsNullOrEmpty(FromAddress));

    public string Password { get; set; }

    public int? Port { get; set; }

    /// <summary>
    /// Reply-to details mirror the from details unless a subclass overrides them.
    /// </summary>
    public virtual string ReplyToAddress => FromAddress;

    public virtual string ReplyToName => FromName;

    public string Server { get; set; }

    public bool Ssl { get; set; }

    public bool UseLegacySmtpLibrary { get; set; }

    public string Username { get; set; }
}
