/*
 * Returns the query's TopLevelDimension when the account dimension's properties include one with
 * exactly that name (case-sensitive), and null otherwise.
 */
using Shared.CQS;

namespace Dorlavex.FS.Queries
{
    public class GetPropertyToMapHandler : IQueryHandler<GetPropertyToMapQuery, string>
    {
        public string Handle(GetPropertyToMapQuery query)
        {
			string propertyToMap = null;
			var properties = DatabaseMetadataHelpers.GetAccountDimensionProperties.ForMetadata(query.DatabaseMetadata);
			foreach (var prop in properties)
			{
				if (prop.Name == query.TopLevelDimension)
				{
					return propertyToMap = query.TopLevelDimension;
				}
			}

			return propertyToMap;
        }
    }
}
