/*
 * Wraps a subdomain string, and Create returns null for null, empty or whitespace text.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;

namespace Dorlavex.Identity
{
    public class Subdomain : SimpleValueObject<string>
    {
        /// <summary>
        /// Newtonsoft deserialises through this constructor, which skips the check in Create.
        /// </summary>
        [JsonConstructor]
        private Subdomain(string value) : base(value)
        {
        }

        public static Subdomain? Create(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : new Subdomain(value);
        }
    }
}
