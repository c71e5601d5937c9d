// Stand-in for System.IdentityModel.Tokens.AudienceRestriction (framework System.IdentityModel).
using System.Collections.ObjectModel;

namespace System.IdentityModel.Tokens
{
    /// <summary>The audiences (entity ids) a token may be addressed to.</summary>
    public class AudienceRestriction
    {
        public Collection<Uri> AllowedAudienceUris { get; } = new Collection<Uri>();
    }
}
