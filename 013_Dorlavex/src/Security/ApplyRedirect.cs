using System;
using Microsoft.Owin;
using Microsoft.Owin.Security.Cookies;
using Shared.App;
using Shared.Web.Extensions;

namespace Dorlavex.Security
{
  /// <summary>
  /// Decides where the cookie middleware sends unauthenticated requests, upgrading http targets to
  /// https where that applies.
  /// </summary>
  public class ApplyRedirect
  {
    private readonly IIsCloudy _isCloudy;
    private static readonly PathString API_PATH_STRING = new("/api");

    public ApplyRedirect(IIsCloudy isCloudy)
    {
      _isCloudy = isCloudy;
    }

    public void Apply(CookieApplyRedirectContext ctx)
    {
      // API and AJAX callers get no redirect from here, so they are not sent to a login page.
      if (ctx.Request.Path.StartsWithSegments(API_PATH_STRING))
        return;
      if (ctx.Request.IsAjaxRequest())
        return;
      var absoluteDest = ctx.RedirectUri;
      Uri absoluteDestUrl;
      // Relative targets cannot be rewritten to https, so they are passed through unchanged.
      if (!System.Uri.TryCreate(absoluteDest, UriKind.Absolute, out absoluteDestUrl))
      {
        ctx.Response.Redirect(absoluteDest);
        return;
      }

      // If this is already https, don't mess with it!
      // this occurs for anon users attempting to access an FS frontend page (which is https) and need to redirect to login / do guest auth
      if (absoluteDestUrl.Scheme == Uri.UriSchemeHttps)
      {
        ctx.Response.Redirect(absoluteDest);
        return;
      }

      // If the current request is https OR (we are on a 'Cloudy' instance AND this is *not* a localhost/local development host)...
      //    (must NOT redirect the FS frontend pages, for development purposes, as they must be http loaded, so SameSite=None can be checked.)
      // ...then perform https redirect!
      if (ctx.Request.IsSecure ||
        (_isCloudy.Is &&
          absoluteDestUrl.Host != "localhost" &&
          !absoluteDestUrl.Host.EndsWith("local.app.example")))
      {
        // A default port becomes -1 so the https URI uses 443 rather than keeping port 80.
        absoluteDest = new UriBuilder(absoluteDestUrl)
        {
          Scheme = Uri.UriSchemeHttps,
          Port = (absoluteDestUrl.IsDefaultPort ? -1 : absoluteDestUrl.Port)
        }.Uri.AbsoluteUri;
      }

      ctx.Response.Redirect(absoluteDest);
    }
  }
}
