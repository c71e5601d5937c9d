namespace Dorlavex.ViewModels;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// Content injected into the analytics shell page on the client side.
/// </summary>
public class AnalyticsAppViewModel {
    /// <summary>
    /// This will set the html that will be stored in the Head section of the shell. This is supported from the client side using React Helmet.
    /// </summary>
    public string Head { get; set; }

    /// <summary>
    /// This will set the html that will be stored in the body (below the galaxy component) section of the shell. This is supported from the client side passing in a node to the component as a child component.
    /// </summary>
    public string Body {get; set; }

    /// <summary>
    /// Will be the configuration that gets injected into the clientside with the appropriate url to the api.config file.
    /// </summary>
    public string FederatedApiUrl { get; set; }

    /// <summary>
    /// Title and header for the shell page.
    /// </summary>
    public string PageTitle {get; set;}
    public string PageHeader {get; set;}
}
