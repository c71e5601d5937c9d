namespace __ASP {
    
    
    /// <summary>
    ///FastObjectFactory_app_web_mlofjfa3 class.
    ///
    ///This class is used to minimize reflection costs associated with looking up and
    ///executing constructors.  It utilizes the System.Runtime.Serialization.FormatterServices
    ///class for constructor invocation when parameters are to be passed.
    ///</summary>
    internal class FastObjectFactory_app_web_mlofjfa3 {
        
        /// <summary>
        /// Private so the factory is never instantiated; only its static create methods are used.
        /// </summary>
        private FastObjectFactory_app_web_mlofjfa3() {
        }
        
        private static object Create_ASP__Page_Views_Presentation__Index_cshtml() {
            // Creates the Index view page with a direct constructor call, so no reflection lookup
            // is needed for this type.
            return new ASP._Page_Views_Presentation__Index_cshtml();
        }
    }
}
