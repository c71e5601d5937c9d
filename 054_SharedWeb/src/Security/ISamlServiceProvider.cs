/*
 * Exposes a SAML service provider's ACS and metadata URLs, entity ID, Kentor SPOptions and
 * organisation configuration identifier, plus a per-request configuration step.
 */
using Kentor.AuthServices.Configuration;
using System;

namespace Shared.Web.Security
{
    public interface ISamlServiceProvider
    {
        string AcsUrl { get; }
        string MetadataUrl { get; }
        Uri EntityID { get; }
        SPOptions Options { get; }
        string OrganisationConfigurationIdentifier { get; }

        void ConfigureOptionsForRequest();
    }
}
