// Stand-in for System.IdentityModel.Metadata.LocalizedName (framework System.IdentityModel; missing under Mono).
using System.Globalization;

namespace System.IdentityModel.Metadata
{
    public class LocalizedName
    {
        public LocalizedName(string name, CultureInfo language)
        {
            Name = name;
            Language = language;
        }

        public string Name { get; set; }

        public CultureInfo Language { get; set; }
    }
}
