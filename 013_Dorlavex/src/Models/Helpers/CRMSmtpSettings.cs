using Dorlavex.Master;

namespace Dorlavex.Models.Helpers
{
    /// <summary>
    /// The configured smtp settings on the master for the CRM namespace
    /// </summary>
    public class CRMSmtpSettings : global::Dorlavex.Master.Smtp.SmtpSettings
    {
        public CRMSmtpSettings(MasterContext masterContext)
            : base(masterContext.SmtpSettings)
        {
            // The base settings are built first, then construction fails when SMTP is not
            // configured, so no instance exists without SMTP.
            if(!masterContext.SystemSettingsRepository.IsSMTPConfigured)
            {
                throw new System.Exception("SMTP is not available.");
            }
        }
    }
}
