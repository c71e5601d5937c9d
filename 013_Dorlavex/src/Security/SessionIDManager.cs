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
      var guid = System.Guid.NewGuid().ToString();

      return guid;
    }

    /// <summary>
    /// A request without a session cookie has no id, and a new session starts, as under .NET: Mono's
    /// GetSessionID validates the missing id too, and Validate refuses it.
    /// </summary>
    string ISessionIDManager.GetSessionID(HttpContext context)
    {
      var config = (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");
      return context.Request.Cookies[config.CookieName] == null ? null : GetSessionID(context);
    }

    public override bool Validate(string id)
    {
      if (!String.IsNullOrEmpty(id) && Guid.TryParse(id, out _))
        return true;

      return false;
    }
  }
}
