// Stand-in for Kentor.AuthServices.Configuration.SPOptions: the service provider's own SAML settings.
using System;
using System.IdentityModel.Configuration;
using System.IdentityModel.Metadata;

namespace Kentor.AuthServices.Configuration
{
    public class SPOptions
    {
        private IdentityConfiguration _systemIdentityModelIdentityConfiguration;

        public EntityId EntityId { get; set; }

        public Uri ReturnUrl { get; set; }

        public string ModulePath { get; set; } = "/AuthServices";

        public Organization Organization { get; set; }

        public ILoggerAdapter Logger { get; set; }

        public Uri PublicOrigin { get; set; }

        public IdentityConfiguration SystemIdentityModelIdentityConfiguration =>
            _systemIdentityModelIdentityConfiguration ?? (_systemIdentityModelIdentityConfiguration = new IdentityConfiguration(false));
    }
}
