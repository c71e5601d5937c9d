using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.CustomActionsParameters
{
    internal class CustomActionAPIParameterUpdateCommand : ParameterUpdateCommand
    {
        /// <summary>
        /// This command always lets the inbound value overwrite the stored one.
        /// </summary>
        public override bool ShouldSkipUpdatingValue => false;

        private bool IsTextual(EFParameter parameter)
        {
            return parameter.Type == "Text" ||
                   parameter.Type == "Text Area" ||
                   parameter.Type == "Secret";
        }
    }
}
