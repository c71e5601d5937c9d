using System;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;

namespace Dorlavex.Security
{
  // https://docs.microsoft.com/en-us/previous-versions/aspnet/21k25ez9(v=vs.100)
  public class SessionIDManager : System.Web.SessionState.SessionIDManager, ISessionIDManager
  {
    /// <summary>
    /// Session IDs are GUID strings, and Validate accepts only parseable GUIDs, so IDs of any other
    /// format are rejected.
    /// </summary>
    public override string CreateSessionID(HttpContext context)
    {
      return System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// A request without a session cookie, or whose cookie holds an id that Validate refuses, has no id,
    /// and a new session starts, as under .NET: Mono's GetSessionID throws for such an id.
    /// </summary>
    string ISessionIDManager.GetSessionID(HttpContext context)
    {
      var config = (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");
      return Validate(context.Request.Cookies[config.CookieName]?.Value) ? GetSessionID(context) : null;
    }

    public override bool Validate(string id)
    {
      if (!String.IsNullOrEmpty(id) && Guid.TryParse(id, out _))
        return true;

      return false;
    }
  }
}
