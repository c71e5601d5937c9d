/*
 * Renders a Handlebars template string with a context that holds the language resource dictionary
 * under "language" plus the keys the model writes.
 */
using Dorlavex.MultiLingual.LanguageResources;
using System.Collections.Generic;

namespace Shared.Email.StandardEmails.Templating
{
    public class DefaultTemplate<T> : ITemplate<T> where T : ITemplateModel
    {
        private string TemplateString { get; }
        private Dictionary<string, object> Context { get; }

        public DefaultTemplate(string templateString)
        {
            TemplateString = templateString;
            Context = new Dictionary<string, object>();
        }

        /// <summary>
        /// Context lives for the life of the template, so keys from an earlier model stay unless
        /// overwritten, and the template is compiled again on every call.
        /// </summary>
        public string Execute(T model)
        {
            AddLanguageToContext();
            AddModelToContext(model);
            var template = HandlebarsDotNet.Handlebars.Compile(TemplateString);
            var email = template(Context, null);
            return email;
        }
        
        private void AddLanguageToContext()
        {
            // Set before the model writes its keys, so a model key named "language" would replace
            // it.
            Context["language"] = Language.AsDictionary();
        }
        
        private void AddModelToContext(T model)
        {
            model.AddToContext(Context);
        }
    }
}
