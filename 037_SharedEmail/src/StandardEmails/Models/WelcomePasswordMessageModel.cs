/*
 * Puts the welcome password into a template context under the key "password".
 */
using System.Collections.Generic;
using Shared.Email.StandardEmails.Templating;

namespace Shared.Email.StandardEmails.Models
{
    public class WelcomePasswordMessageModel : ITemplateModel
    {
        public string Password { get; set; }
        public void AddToContext(IDictionary<string, object> context)
        {
            context["password"] = Password;
        }
    }
}
