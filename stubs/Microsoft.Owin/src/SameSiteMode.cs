// Stand-in for Microsoft.Owin.SameSiteMode: the SameSite attribute of a cookie.
namespace Microsoft.Owin
{
    public enum SameSiteMode
    {
        None = 0,
        Lax,
        Strict
    }
}
