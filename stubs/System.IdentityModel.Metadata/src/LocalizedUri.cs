// Stand-in for System.IdentityModel.Metadata.LocalizedUri (framework System.IdentityModel; missing under Mono).
using System.Globalization;

namespace System.IdentityModel.Metadata
{
    public class LocalizedUri
    {
        public LocalizedUri(Uri uri, CultureInfo language)
        {
            Uri = uri;
            Language = language;
        }

        public Uri Uri { get; set; }

        public CultureInfo Language { get; set; }
    }
}
