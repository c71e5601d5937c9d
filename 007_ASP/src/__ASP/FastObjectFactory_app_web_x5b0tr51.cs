namespace __ASP {
    /// <summary>
    ///FastObjectFactory_app_web_x5b0tr51 class.
    ///This class is used to successfully create an instance without reflection as it is expensive.
    ///</summary>
    internal class FastObjectFactory_app_web_x5b0tr51 {
        
        /// <summary>
        /// Private constructor to prevent object creation
        /// </summary>
        private FastObjectFactory_app_web_x5b0tr51() {
        }
        
        /// <summary>
        /// Creates an instance of the type 'ASP._Page_Areas_CRM_Views__ViewStart_cshtml'.
        /// </summary>
        private static object Create_ASP__Page_Areas_CRM_Views__ViewStart_cshtml() {
            // Calls the constructor directly, so the CRM view start page is built without
            // reflection. It needs the public parameterless constructor.
            return new ASP._Page_Areas_CRM_Views__ViewStart_cshtml();
        }
    }
}
