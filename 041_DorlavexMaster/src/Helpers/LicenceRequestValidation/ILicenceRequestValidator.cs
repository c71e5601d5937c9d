/*
 * Validate returns nothing, and results are read afterwards from Messages, so call Validate before
 * reading them.
 */
using System.Collections.Generic;
using Shared.Validation;

namespace Dorlavex.Master.Helpers.LicenceRequestValidation
{
    public interface ILicenceRequestValidator
    {
        void Validate(LicenceRequest licenceRequest);
        List<Message> Messages { get; }
    }
}
