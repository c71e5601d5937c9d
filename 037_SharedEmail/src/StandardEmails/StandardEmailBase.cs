/*
 * Base for standard email senders; it holds the sender and the error logger that derived classes
 * use.
 */
using System.Threading.Tasks;
using Shared.Email.StandardEmails.Templating;
using Shared.Logging.Logger.ApplicationErrors;

namespace Shared.Email.StandardEmails
{
    public class StandardEmailBase
    {
        protected ISmtpSender SmtpSender { get; }
        protected IApplicationErrorLogger LogErrorLogger { get; }

        public StandardEmailBase(ISmtpSender smtpSender,
            IApplicationErrorLogger logErrorLogger)
        {
            this.SmtpSender = smtpSender;
            this.LogErrorLogger = logErrorLogger;
        }

        /// <summary>
        /// Returns at once: Send runs on a task started by Task.Factory.StartNew, and any exception
        /// is logged instead of reaching the caller, so the caller cannot tell whether delivery
        /// succeeded.
        /// </summary>
        protected void SendMail(SmtpMessage message)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.SmtpSender.Send(message);
                }
                catch (System.Exception ex)
                {
                    this.LogErrorLogger.LogException(ex, "EXCEPTION", null, null);
                }
            });
        }
    }
}
