using Dorlavex.Cloud;
using Dorlavex.Identity;
using Dorlavex.Master;
using System;

namespace Shared.Web.Infrastructure
{
    /// <summary>
    /// Implementation of the application context.
    /// </summary>
    public interface IAppContext : IDisposable
    {
        /// <summary>
        /// Base url of the application.
        /// </summary>
        string ApplicationUrl { get; }
        /// <summary>
        /// Manages communication with the cloud API.
        /// </summary>
        CloudContext CloudContext { get; }
        /// <summary>
        /// Indicates whether this application is running on or off cloud.
        /// </summary>
        bool IsOnCloud { get; }
        /// <summary>
        /// Context for the Dorlavex Master application.
        /// </summary>
        MasterContext Master { get; }
        /// <summary>
        /// The subdomain of the request.
        /// </summary>
        Subdomain Subdomain { get; }
        /// <summary>
        /// The username of the authenticated user.
        /// </summary>
        string Username { get; }
        /// <summary>
        /// Determines whether the rebates functionality is accessible to the current authenticated user.
        /// </summary>
        /// <returns></returns>
        bool IsRebatesAccessibleToCurrentUser();
        /// <summary>
        /// Determines whether the financial statements functionality is accessible to the current authenticated user.
        /// </summary>
        /// <returns></returns>
        bool IsFinancialStatementsAccessibleToCurrentUser();
        /// <summary>
        /// Determines whether the business and forecasting functionality is accessible to the current authenticated user
        /// </summary>
        /// <returns></returns>
        bool IsBusinessAndForecastingAccessibleToCurrentUser();
        /// <summary>
        /// Determines whether the CRM functionality is accessible to the current authenticated user
        /// </summary>
        /// <returns></returns>
        bool IsCRMAccessibleToCurrentUser();
    }
}
