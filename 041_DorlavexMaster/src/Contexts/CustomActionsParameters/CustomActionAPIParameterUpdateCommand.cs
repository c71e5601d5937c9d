using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.CQS;
using Shared.Extensions;
using System;
using System.Globalization;

namespace Dorlavex.Master.Contexts.CustomActionsParameters
{
    internal class CustomActionAPIParameterUpdateCommand : ParameterUpdateCommand
    {
        /// <summary>
        /// The stored parameter with the value the custom action set. Like a parameter the API
        /// creates, it is not held back by a solution lock.
        /// </summary>
        public CustomActionAPIParameterUpdateCommand(EFParameter parameter, object value)
            : base(ToModel(parameter, value), true)
        {
        }

        /// <summary>
        /// Text parameters take the value's own text; other types store it culture-free (a
        /// DateTime round-trips through DateTime.Parse), and a null value clears the value.
        /// </summary>
        private static Parameter ToModel(EFParameter parameter, object value)
        {
            var model = new Parameter().CopyProperties(parameter);
            model.Value = value == null ? null
                : IsTextual(parameter) ? value.ToString()
                : value is DateTime dateTime ? dateTime.ToString("o", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
            return model;
        }

        /// <summary>
        /// This command always lets the inbound value overwrite the stored one.
        /// </summary>
        public override bool ShouldSkipUpdatingValue => false;

        private static bool IsTextual(EFParameter parameter)
        {
            return parameter.Type == "Text" ||
                   parameter.Type == "Text Area" ||
                   parameter.Type == "Secret";
        }
    }
}
