/*
 * MVC model binder that parses the posted value with DateTime.TryParse and returns it in UTC.
 * Missing, blank or unparseable input gives null instead of a binding error.
 */
using System;
using System.Web.Mvc;

namespace Dorlavex.Models.Bindings
{
    public class UTCDateTimeModelBinder : DefaultModelBinder
    {
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var valueResult = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            if (valueResult != null && !string.IsNullOrWhiteSpace(valueResult.AttemptedValue) && DateTime.TryParse(valueResult.AttemptedValue, out var dateTime))
            {
                // A value with no offset parses with Unspecified kind, which ToUniversalTime
                // treats as server local time. A value with an offset is adjusted to local time on
                // parsing, so both cases end up in UTC.
                return dateTime.ToUniversalTime();
            }

            return null;
        }
    }
}
