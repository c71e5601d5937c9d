using Dorlavex.Identity;
using System.Collections;
using System.Web.Mvc;
using NLog;

namespace Dorlavex.Models.Bindings
{
    /// <summary>
    /// Binds a GlobalIdentifier from a request value, accepting a single value or the first item of
    /// an array.
    /// </summary>
    public class GlobalIdentifierBinder : IModelBinder
    {
        private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

        private bool IsNullable { get; }

        public GlobalIdentifierBinder(bool isNullable)
        {
            IsNullable = isNullable;
        }

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var valueProvider = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            // Both values stay null when the request has no value under the model name.
            var rawValue = valueProvider?.RawValue;
            var stringValue = valueProvider?.AttemptedValue;

            //for some reason, if we send an empty array `[]` the RawValue is `string[]`
            //but the attempted value is null, so we need to fall back to getting the first item in the rawValue as the value
            if (rawValue is not string && rawValue is IEnumerable)
            {
                var enumerator = ((IEnumerable)rawValue).GetEnumerator();
                if (enumerator.MoveNext())
                {
                    rawValue = enumerator.Current;
                    stringValue = rawValue.ToString();
                }
                else
                {
                    // An empty array is treated the same as a missing value.
                    rawValue = null;
                    stringValue = null;
                }
            }

            if (rawValue == null)
            {
                // A missing value gives null for nullable targets and GlobalIdentifier.None
                // otherwise.
                return IsNullable ? null : GlobalIdentifier.None;
            }

            if (rawValue is int)
            {
                // Integer identifiers are still accepted, but they are logged so the calling URL
                // can be traced.
                Logger.Warn("GlobalIdentifier sent as an int via {RequestUrl}", controllerContext.HttpContext.Request.Url.ToString());
            }

            return GlobalIdentifier.From(stringValue);
        }
    }
}
