/*
 * Holds an email address with an optional display name, and converts it to the address type of
 * whichever mail library sends it: System.Net.Mail or MimeKit.
 */
using MailKit;
using MimeKit;
using System.Net.Mail;
using IMimeAddress = MimeKit.InternetAddress;
using ISystemNetAddress = System.Net.Mail.MailAddress;

namespace Shared.Email
{
    public class SmtpAddress
    {
        public SmtpAddress(string address)
        {
            this.Address = address;
        }

        public SmtpAddress(string name, string address)
        {
            this.Name = name;
            this.Address = address;
        }

        public string Address { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// A null, empty or whitespace Name gives an address with no display name; the MailAddress
        /// constructor parses Address and throws a FormatException on malformed input.
        /// </summary>
        internal ISystemNetAddress ToSystemNetAddress()
        {
            if (!string.IsNullOrWhiteSpace(this.Name))
            {
                return new MailAddress(this.Address, this.Name);
            }
            else
            {
                return new MailAddress(this.Address);
            }
        }

        /// <summary>
        /// Follows the same rule as ToSystemNetAddress, passing null as the MailboxAddress name
        /// when Name is blank.
        /// </summary>
        internal IMimeAddress ToMailKitAddress()
        {
            if (!string.IsNullOrWhiteSpace(this.Name))
            {
                return new MailboxAddress(this.Name, this.Address);
            }
            else
            {
                return new MailboxAddress(null, this.Address);
            }
        }
    }
}
