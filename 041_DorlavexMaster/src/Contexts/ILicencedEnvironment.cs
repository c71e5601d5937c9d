/*
 * Declares a partner-user presence check and exposes an IAuthorisationRequestor.
 */
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Contexts;

public interface ILicencedEnvironment
{
    bool IsThereAPartnerUser();
    IAuthorisationRequestor AuthorisationRequestor { get; }
}
