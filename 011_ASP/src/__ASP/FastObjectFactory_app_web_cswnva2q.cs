/*
 * Builds a new presentation Index page object through a private static method; the private
 * constructor blocks creating the holder class itself.
 */
namespace __ASP
{
    internal class FastObjectFactory_app_web_cswnva2q
    {
        private FastObjectFactory_app_web_cswnva2q() { }

        private static object Create_ASP__Page_Views_Presentation__Index_cshtml()
        {
            return new global::ASP._Page_Views_Presentation__Index_cshtml();
        }
    }
}
