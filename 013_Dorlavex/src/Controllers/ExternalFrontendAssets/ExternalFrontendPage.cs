namespace Dorlavex.Controllers.ExternalFrontendAssets
{
    public class ExternalFrontendPage
    {
        public ExternalFrontendPage(string pageName, string majorVersion)
        {
            PageName = pageName;
            MajorVersion = majorVersion;
        }

        public string PageName { get; }
        public string MajorVersion { get; }

        /// <summary>
        /// A base URL with or without a trailing '/' gives the same result, e.g.
        /// base/PageName/MajorVersion with exactly one separator.
        /// </summary>
        public string GetPageUrl(string baseUrl)
        {
            // Get the URL for the directory on the server
            // The end user does not see this URL as it is server side
            return $"{baseUrl.TrimEnd('/')}/{PageName}/{MajorVersion}";
        }
    }
}
