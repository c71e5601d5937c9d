/*
 * Produces a DbUserBuilder from two setting names and a login-name suffix.
 */
namespace Dorlavex.Master.Helpers.Installation
{
    public interface IDbUserBuilderFactory
    {
        DbUserBuilder GetDbUserBuilderFromOrgOrCreateNew(string loginNameSettingName, string loginPasswordSettingName, string loginNameSuffix);
    }
}
