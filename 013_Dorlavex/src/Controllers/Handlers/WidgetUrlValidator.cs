/*
 * Checks a widget's URL before it is used. Only widgets of type Url are checked, and a bad URL
 * throws an exception with a localised message instead of returning false.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;
using Shared.CQS;
using System;

namespace Dorlavex.Controllers.Handlers
{
    public class WidgetUrlValidatorQuery : IQuery<bool>
    {
        internal WidgetViewModel Widget { get; set; }
    }

    public class WidgetUrlValidator : IQueryHandler<WidgetUrlValidatorQuery, bool>
    {
        public bool Handle(WidgetUrlValidatorQuery query)
        {
            // Widgets of any other type pass without their Url being read.
            if (query.Widget.Type != "Url")
            {
                return true;
            }

            if (!query.Widget.Url.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) &&
                !query.Widget.Url.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new Exception(Language.URLMustBeginWithHTTP);
            }

            try
            {
                // The Uri is built only to prove the string parses as an absolute URI; the object
                // itself is discarded.
                var uri = new Uri(query.Widget.Url);
            }
            catch (UriFormatException ex)
            {
                throw new Exception(Language.URLIsInvalid, ex);
            }

            return true;
        }
    }
}
