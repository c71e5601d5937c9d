// Stand-in for Kentor.AuthServices.Configuration.SPOptions: the service provider's own SAML settings.
// System.IdentityModel values are held in object fields: Mono's System.IdentityModel has no Metadata.EntityId,
// Metadata.Organization or Configuration.IdentityConfiguration, and fields of those types would stop the class loading.
using System;
using System.IdentityModel.Configuration;
using System.IdentityModel.Metadata;

namespace Kentor.AuthServices.Configuration
{
    public class SPOptions
    {
        private object _systemIdentityModelIdentityConfiguration;
        private object _entityId;
        private object _organization;

        public EntityId EntityId
        {
            get => (EntityId)_entityId;
            set => _entityId = value;
        }

        public Uri ReturnUrl { get; set; }

        public string ModulePath { get; set; } = "/AuthServices";

        public Organization Organization
        {
            get => (Organization)_organization;
            set => _organization = value;
        }

        public ILoggerAdapter Logger { get; set; }

        public Uri PublicOrigin { get; set; }

        public IdentityConfiguration SystemIdentityModelIdentityConfiguration =>
            (IdentityConfiguration)(_systemIdentityModelIdentityConfiguration ?? (_systemIdentityModelIdentityConfiguration = new IdentityConfiguration(false)));
    }
}
