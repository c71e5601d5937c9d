/*
 * Contract for a model that writes its values into a template context dictionary.
 */
using System.Collections.Generic;

namespace Shared.Email.StandardEmails.Templating
{
    public interface ITemplateModel
    {
        void AddToContext(IDictionary<string, object> context);
    }
}
