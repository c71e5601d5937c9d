/*
 * Builds content URLs for images under ~/Content/img. Branded images sit in a folder named after
 * the brand returned by ConstantBrandProvider. Images wraps a UrlHelper so views can ask for the
 * banner logo, favicon and sign-in logo. The CRM and Rebates areas get fixed unbranded images,
 * while every other area, including null, gets the branded one.
 */
using System.Web.Mvc;
using Dorlavex.ViewModels;

namespace Dorlavex.Extensions
{
    public static class UrlHelperExtensions
    {
        public static string BrandedImage(this UrlHelper urlHelper, string imageFileName)
        {
            // A new provider is created and the brand is read again on every call.
            var branding = new Branding.ConstantBrandProvider().GetBrand();
            // For a brand named Blue, "favicon.png" becomes
            // "~/Content/img/branding/Blue/favicon.png" before Content resolves it to an
            // app-relative URL.
            return urlHelper.Image("branding/" + branding.Name + "/" + imageFileName);
        }

        public static string Image(this UrlHelper urlHelper, string imageRelativePath)
        {
            return urlHelper.Content("~/Content/img/" + imageRelativePath);
        }

        public static Images Images(this UrlHelper urlHelper)
        {
            return new Images(urlHelper);
        }
    }

    public class Images
    {
        private readonly UrlHelper _urlHelper;

        public Images(UrlHelper urlHelper)
        {
            _urlHelper = urlHelper;
        }

        /// <summary>
        /// A null area, like any area other than CRM and Rebates, takes the default branded logo.
        /// </summary>
        public string BannerLogo(Area? area = null)
        {
            switch (area)
            {
                case Area.CRM: return _urlHelper.Image("crm.svg");
                case Area.Rebates: return _urlHelper.Image("rebates.svg");
                default: return _urlHelper.BrandedImage("logo-banner.svg");
            }
        }

        public string Favicon(Area? area = null)
        {
            switch (area)
            {
                case Area.CRM: return _urlHelper.Image("favicon_crm.png");
                case Area.Rebates: return _urlHelper.Image("favicon_rebates.png");
                default: return _urlHelper.BrandedImage("favicon.png");
            }
        }

        /// <summary>
        /// The sign-in logo takes no area and is always the branded image.
        /// </summary>
        public string SignInLogo()
        {
            return _urlHelper.BrandedImage("logo-sign-in.svg");
        }
    }
}
