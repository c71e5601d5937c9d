/*
 * Carries the four licence-count message strings to the handler that turns each non-null one into
 * a validation message.
 */
using Dorlavex.Cloud.Entities;
using Shared.CQS;
using Shared.Validation;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers
{
    internal class GenerateValidationMessageForLicenceCountQuery : IQuery<List<Message>>
    {
        internal LicenceCountMessages LicenceCountMessages { get; set; }
    }
    internal class LicenceCountMessages
    {
        internal string CRMCount { get; set; }
        internal string FullCount { get; set; }
        internal string RebatesCount { get; set; }
        internal string ViewerCount { get; set; }
    }


}
