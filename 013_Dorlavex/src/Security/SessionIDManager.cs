using System;
using System.Web;
using System.Web.SessionState;

namespace Dorlavex.Security
{
  // https://docs.microsoft.com/en-us/previous-versions/aspnet/21k25ez9(v=vs.100)
  public class SessionIDManager : System.Web.SessionState.SessionIDManager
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

    public override bool Validate(string id)
    {
      if (!String.IsNullOrEmpty(id) && Guid.TryParse(id, out _))
        return true;

      return false;
    }
  }
}
