// Stand-in for Microsoft.Owin.Infrastructure.ICookieManager: how authentication middlewares read and write cookies.
namespace Microsoft.Owin.Infrastructure
{
    public interface ICookieManager
    {
        string GetRequestCookie(IOwinContext context, string key);

        void DeleteCookie(IOwinContext context, string key, CookieOptions options);
    }

    public class CookieOptions
    {
        public string Domain { get; set; }

        public string Path { get; set; }
    }
}
