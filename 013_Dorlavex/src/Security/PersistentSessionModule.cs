/*
 * An HTTP module whose Init, Dispose and request-end handler are all empty, so it attaches no
 * handlers.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace Dorlavex.Security
{
  public class PersistentSessionModule : IHttpModule
  {
    public void Dispose()
    {
    }

    public void Init(HttpApplication application)
    {
    }

    private void OnRequestEnd(object sender, EventArgs e)
    {
    }
  }
}
