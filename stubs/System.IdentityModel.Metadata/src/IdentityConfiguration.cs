// Stand-in for System.IdentityModel.Configuration.IdentityConfiguration (framework System.IdentityModel; missing
// under Mono): only the audience restriction that the service provider options set.
using System.IdentityModel.Tokens;

namespace System.IdentityModel.Configuration
{
    public class IdentityConfiguration
    {
        public IdentityConfiguration(bool loadConfig)
        {
        }

        public AudienceRestriction AudienceRestriction { get; } = new AudienceRestriction();
    }
}
