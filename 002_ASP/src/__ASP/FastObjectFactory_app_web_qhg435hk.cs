/*
 * Holds a static factory that creates the Administration view-start page with a direct constructor
 * call. Its private constructor stops the factory class itself from being instantiated.
 */
#pragma warning disable 1591

namespace __ASP {
    
    
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812")]
    internal class FastObjectFactory_app_web_qhg435hk {
        
        private FastObjectFactory_app_web_qhg435hk() {
        }
        
        private static object Create_ASP__Page_Areas_Administration_Views__ViewStart_cshtml() {
            return new ASP._Page_Areas_Administration_Views__ViewStart_cshtml();
        }
    }
}

#pragma warning restore 1591
