// Stand-in for System.IdentityModel.Metadata.Organization (framework System.IdentityModel; missing under Mono).
using System.Collections.ObjectModel;

namespace System.IdentityModel.Metadata
{
    /// <summary>The organisation a SAML entity's metadata names: its names and web addresses, each in a language.</summary>
    public class Organization
    {
        public Collection<LocalizedName> Names { get; } = new Collection<LocalizedName>();

        public Collection<LocalizedName> DisplayNames { get; } = new Collection<LocalizedName>();

        public Collection<LocalizedUri> Urls { get; } = new Collection<LocalizedUri>();
    }
}
