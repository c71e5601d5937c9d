/*
 * Supplies the URL of the logo image used in emails.
 */
namespace Dorlavex.App
{
    public interface IStaticAssetsProvider
    {
        string GetEmailLogoUrl();
    }
}
