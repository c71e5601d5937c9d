/*
 * Checks a RestrictionXml and returns its validation messages as a sequence.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;
using Shared.Validation;

namespace Dorlavex.Master.Models.RestrictionXmlUtilities
{
    public interface IRestrictionXmlValidator
    {
        IEnumerable<Message> GetValidationMessages(RestrictionXml toValidate);
    }
}
