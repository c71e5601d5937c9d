using Dorlavex.MultiLingual.LanguageResources;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Dorlavex.Models.Helpers
{
    public class MessagesTranslator
    {
        private static IDictionary<string, Func<string>> MESSAGE_MAP { get; } = GetBrokenDownLanguage();

        /// <summary>
        /// Messages that are unknown or null come back unchanged.
        /// </summary>
        public static string Translate(string message)
        {
            if(message != null && MESSAGE_MAP.ContainsKey(message))
                return MESSAGE_MAP[message].Invoke();

            return message;
        }

        /// <summary>
        /// Breaks down the language resources in LanguageResources into a Dictionary of 'Name' and lambda Value.
        /// </summary>
        private static IDictionary<string, Func<string>> GetBrokenDownLanguage()
        {
            var type = typeof(Language); // The static class LanguageResources.Language
            var targets = new Dictionary<string, Func<string>>();
            var properties = type.GetProperties();
            foreach(var property in properties)
            {
                // This Dictionary will have a key (i.e. "ClientProjectHolidays") and a lambda value that
                // calls the getter of the property (i.e. the static class property "Language.ClientProjectHolidays"). It is done this way
                // to update values without restarting the API when language resources are changed.
                targets.Add(property.Name, () => (string) property.GetValue(null));
            }
            return targets;
        }
    }
}
