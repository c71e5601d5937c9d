// Stand-in for Kentor.AuthServices.WebSso.Saml2BindingType: how SAML messages travel.
namespace Kentor.AuthServices.WebSso
{
    public enum Saml2BindingType
    {
        HttpRedirect = 1,
        HttpPost = 2,
        Artifact = 3
    }
}
