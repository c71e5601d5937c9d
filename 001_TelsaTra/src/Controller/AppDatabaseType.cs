using System;
using Dorlavex.Branding;

namespace TelsaTra.Controller
{
    /// <summary>The application's databases the installer creates, copies, backs up and restores.</summary>
    public enum AppDatabaseType
    {
        Master,
        Sync,
        Crm,
        Rebates
    }

    public static class AppDatabaseTypeExtensions
    {
        /// <summary>The database's name as the installer's pages and progress show it, e.g. "EDA Master".</summary>
        public static string UserFacingName(this AppDatabaseType type)
        {
            var product = new ConstantBrandProvider().GetBrand().Core.ShortName;
            switch (type)
            {
                case AppDatabaseType.Master:
                    return product + " Master";
                case AppDatabaseType.Sync:
                    return product + " Sync";
                case AppDatabaseType.Crm:
                    return product + " CRM";
                case AppDatabaseType.Rebates:
                    return product + " Rebates";
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
