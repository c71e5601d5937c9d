/*
 * Base for validators of Web API objects. It turns validation results into a ModelReport labelled
 * with a client-facing type name. Results tied to member names are grouped per property, the
 * others become top-level messages, and reports of attached validators are added as collection
 * reports.
 */
using Dorlavex.Models.WebApi;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Dorlavex.Models.Validators;

namespace Dorlavex.Models.Validators
{
    public abstract class WebApiModelValidator<ModelType> : ModelValidator<ModelType> where ModelType : WebApiObject
    {
        public string ClientFacingModelType { get; private set; }

        public WebApiModelValidator(ModelType model, string clientFacingModelType) : base(model)
        {
            ClientFacingModelType = clientFacingModelType;
        }

        public override ValidationReport GetSerializableValidationReport()
        {
            // Returns null when validation has produced no result or has found the model valid.
            if (!IsValid().HasValue || IsValid().Value)
                return null;
            var messages = new HashSet<string>();
            var propertyMessages = new Dictionary<string, HashSet<string>>();
            foreach (var result in ValidationResults)
            {
                // A result naming two members is filed under both, and duplicate texts for one
                // member collapse in its set.
                if (result.MemberNames.Count() > 0)
                {
                    foreach (var member in result.MemberNames)
                    {
                        if (propertyMessages.ContainsKey(member))
                        {
                            propertyMessages[member].Add(result.ErrorMessage);
                        }
                        else
                        {
                            propertyMessages.Add(member, new HashSet<string> { result.ErrorMessage });
                        }
                    }
                }
                else
                {
                    messages.Add(result.ErrorMessage);
                }
            }
            return new ModelReport
            {
                ModelType = ClientFacingModelType,
                ModelIdentifier = Model.ToValidationKeyString(),
                Messages = messages,
                PropertiesMessages = propertyMessages,
                CollectionReports = GetAttachedValidatorsReports<CollectionReport>()
            };
        }
    }
}
