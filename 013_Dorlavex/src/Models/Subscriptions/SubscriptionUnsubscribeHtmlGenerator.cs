/*
 * Builds the unsubscribe text for a subscription email from a base URL and a token from the
 * supplied generator. Test sends or a blank URL give null.
 */
using System;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Models.Subscriptions
{
    public class SubscriptionUnsubscribeHtmlGenerator
    {
        public SubscriptionUnsubscribeHtmlGenerator(Func<string> unsubscribeTokenGenerator)
        {
            UnsubscribeTokenGenerator =
                unsubscribeTokenGenerator ?? throw new NullReferenceException("An unsubscribe token generator must be provided");
        }

        private Func<string> UnsubscribeTokenGenerator { get; }

        public string Generate(bool isTest, string url)
        {
            if (isTest || string.IsNullOrWhiteSpace(url))
            {
                return null;
            }

            // Slashes are trimmed at both ends, so "/app/" becomes
            // "app/Subscription/Unsubscribe?token=" followed by the token.
            var unsubscribeLink = url.Trim('/') + "/Subscription/Unsubscribe?token=" + UnsubscribeTokenGenerator();
            return string.Format(Language.SubscriptionEmail_UnsubscribeText, unsubscribeLink);
        }
    }
}
