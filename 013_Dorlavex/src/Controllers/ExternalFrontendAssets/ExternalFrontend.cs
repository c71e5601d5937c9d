/*
 * Describes externally hosted frontend pages, builds their asset URLs from the
 * FrontendAssetsBaseUrl app setting, and fetches each page's head and body HTML. A caller picks a
 * page from ExternalFrontendPages, turns it into a URL with GetBaseUrlForPage, and places that URL
 * in a LoadExternalAssetsQuery. The handler then downloads head.html and body.html from under that
 * URL.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using NLog;
using Shared.CQS;
using LogManager = NLog.LogManager;
#nullable enable
namespace Dorlavex.Controllers.ExternalFrontendAssets;

public static class ExternalFrontendPages
{
    /// <summary>
    /// A non-empty branch identifier swaps in a branch page, with the identifier as its second
    /// value. A null or empty identifier falls back to the shared FSApp instance.
    /// </summary>
    public static ExternalFrontendPage FSAppPage(string? branchIdentifier)
    {
        if (!string.IsNullOrEmpty(branchIdentifier))
        {
            return FSAppBranch(branchIdentifier);
        }

        return FSApp;
    }

    private static ExternalFrontendPage FSApp { get; } = new("fs-app", "38");

    private static ExternalFrontendPage FSAppBranch(string branchIdentifier)
    {
        return new ExternalFrontendPage("fs-app/branch", branchIdentifier);
    }

    public static ExternalFrontendPage RebatesAppPage(string? branchIdentifier)
    {
        if (!string.IsNullOrEmpty(branchIdentifier))
        {
            return RebatesAppBranch(branchIdentifier);
        }

        return RebatesApp;
    }

    private static ExternalFrontendPage RebatesApp { get; } = new("rebates-app", "9");

    private static ExternalFrontendPage RebatesAppBranch(string branchIdentifier)
    {
        return new ExternalFrontendPage("rebates-app/branch", branchIdentifier);
    }

    public static ExternalFrontendPage Navigation { get; } = new("navigation", "0");
    public static ExternalFrontendPage HomePage { get; } = new("homepage", "2");
    public static ExternalFrontendPage AnalyticsApp { get; } = new("analytics-app", "0");
    public static ExternalFrontendPage GenieApp { get; } = new("genie-app", "0");
    public static ExternalFrontendPage AdminApp { get; } = new("administration-app", "0");
    public static ExternalFrontendPage DorlavexConnectConfigComponent { get; } = new("phocasconnect/ui-generator", "0");
}

public static class GetFrontendAssetsUrl
{
    public static string? LoadBaseUrl() => ConfigurationManager.AppSettings["FrontendAssetsBaseUrl"];

    /// <summary>
    /// Needs the app setting to exist: the null-forgiving operator only silences the compiler, so a
    /// missing key throws at TrimEnd. Trailing slashes are stripped first. A base of "X/" with
    /// PageName "homepage" and MajorVersion "2" gives "X/homepage/2".
    /// </summary>
    public static string GetBaseUrlForPage(ExternalFrontendPage page)
    {
        var baseUrl = LoadBaseUrl()!.TrimEnd('/');

        return $"{baseUrl}/{page.PageName}/{page.MajorVersion}";
    }
}

public class LoadExternalAssets : IQueryHandler<LoadExternalAssetsQuery, Task<LoadedAssetContent>>
{
    private static Logger Logger { get; } = LogManager.GetCurrentClassLogger();

    public async Task<LoadedAssetContent> Handle(LoadExternalAssetsQuery query)
    {
        // Strips every trailing slash and then adds exactly one, so "X" and "X//" both become "X/"
        // before the file names are appended.
        var baseUrl = query.BaseUrl.TrimEnd('/') + "/";
        try
        {
            using var client = new HttpClient();
            // Both downloads start before any await, so they run concurrently. If either fails,
            // awaiting WhenAll throws into the catch below.
            var head = client.GetStringAsync(baseUrl + "head.html");
            var body = client.GetStringAsync(baseUrl + "body.html");

            await Task.WhenAll(head, body);

            return new LoadedAssetContent
            {
                Head = head.Result,
                Body = body.Result,
            };
        }
        catch (Exception e)
        {
            // Logs the normalised URL, then a bare throw rethrows the exception with its original
            // stack trace.
            Logger.Error(e, "Unable to load external assets from {url}", baseUrl);
            throw;
        }
    }
}

public class LoadExternalAssetsQuery : IQuery<Task<LoadedAssetContent>>
{
    public string BaseUrl { get; set; }
}

public class LoadedAssetContent
{
    public string Head { get; set; }
    public string Body { get; set; }
}
