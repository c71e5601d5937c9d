/*
 * SMTP settings taken from the master, either from its settings object or, through the obsolete
 * constructor, from individual keyed values. Sender and reply-to details are overridden so that
 * mail shows the brand's short name marked as no-reply. Replies go to a no-reply mailbox at the
 * configured domain.
 */
using Dorlavex.Branding;
using Dorlavex.Master;
using Dorlavex.MultiLingual.LanguageResources;
using System;

namespace Dorlavex.Models.Helpers
{
    /// <summary>
    /// The configured smtp settings on the master
    /// </summary>
    public class DorlavexSmtpSettings : global::Dorlavex.Master.Smtp.SmtpSettings
    {
        public DorlavexSmtpSettings(MasterContext masterContext)
            : base(masterContext.SmtpSettings)
        {
        }

        /// <summary>
        /// Int32.Parse throws if SMTPPort is missing or not a number, while the SSL and legacy
        /// flags default to false when their keys are null.
        /// </summary>
        [Obsolete("Use other overload(s)")]
        public DorlavexSmtpSettings(Master.DorlavexMaster dorlavexMaster)
            : base(
                dorlavexMaster["SMTPServer"],
                dorlavexMaster["SMTPUsername"],
                dorlavexMaster["SMTPPassword"],
                Int32.Parse(dorlavexMaster["SMTPPort"]),
                Boolean.Parse(dorlavexMaster["SMTPSSL"] ?? "false"),
                dorlavexMaster["SMTPFromName"],
                dorlavexMaster["SMTPFromAddress"],
                Boolean.Parse(dorlavexMaster["LegacySmtp"] ?? "false"))
        {

        }

        public override string FromName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.fromName))
                {
                    return this.fromName;
                }

                return new ConstantBrandProvider().GetBrand().Core.ShortName + " (" + Language.NoReply + ")";
            }
        }

        public override string ReplyToAddress
        {
            get
            {
                var replyToAddress = base.ReplyToAddress;
                if (replyToAddress == null) return replyToAddress;

                if (replyToAddress.IndexOf("@") != -1)
                {
                    replyToAddress = "no-reply" + replyToAddress.Substring(replyToAddress.IndexOf("@"));
                }
                return replyToAddress;
            }
        }

        public override string ReplyToName
        {  
            get
            {
                return new ConstantBrandProvider().GetBrand().Core.ShortName + " (" + Language.NoReply + ")";
            }
        }
    }
}
