/*
 * Turns the four optional licence-count strings of a GenerateValidationMessageForLicenceCountQuery
 * into validation messages keyed by field name. Each count that is not null adds one message, in
 * the order full, viewer, CRM, rebates. When all are null an empty list comes back. An empty
 * string is not null and still produces a message.
 */
using Dorlavex.Cloud.Entities;
using Dorlavex.Cloud.Models;
using Shared.CQS;
using Shared.Validation;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Contexts.OrganisationContextHelpers.Handlers
{
    internal class ConvertMessageStringToMessageForLicenceCount : IQueryHandler<GenerateValidationMessageForLicenceCountQuery, List<Message>>
    {
        public List<Message> Handle(GenerateValidationMessageForLicenceCountQuery query)
        {
            var messages = new List<Message>();
            if (query.LicenceCountMessages.FullCount != null)
            {
                messages.Add(new Message("LicenceCount", query.LicenceCountMessages.FullCount));
            }

            if (query.LicenceCountMessages.ViewerCount != null)
            {
                messages.Add(new Message("LicenceViewerCount", query.LicenceCountMessages.ViewerCount));
            }

            if (query.LicenceCountMessages.CRMCount != null)
            {
                messages.Add(new Message("LicenceCRMCount", query.LicenceCountMessages.CRMCount));
            }

            if (query.LicenceCountMessages.RebatesCount != null)
            {
                messages.Add(new Message("LicenceRebatesCount", query.LicenceCountMessages.RebatesCount));
            }

            return messages;
        }
    }
}
