/*
 * Looks up a custom period type ID by period type name and returns it as a nullable int.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    public interface ICustomPeriodRepository
    {
        int? GetCustomPeriodTypeID(string periodTypeName);
    }
}
