/*
 * Supplies the username, the link and the HasPassword flag to a template context; the flag stays a
 * boolean, so a template can branch on it.
 */
using System.Collections.Generic;
using Shared.Email.StandardEmails.Templating;

namespace Shared.Email.StandardEmails.Models
{
    public class WelcomeUsernameMessageModel : ITemplateModel
    {
        public string Username { get; set; }
        public string Link { get; set; }
        public bool HasPassword { get; set; }
        
        public void AddToContext(IDictionary<string, object> context)
        {
            context["username"] = Username;
            context["link"] = Link;
            context["hasPassword"] = HasPassword;
        }
    }
}
