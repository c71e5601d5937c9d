/*
 * Renames a dimension in a project design, looking it up through a DesignFacade built from the
 * design and the connection cache. Rename fails when no dimension has the global id, when the name
 * is unchanged, or when another dimension already has the name. Otherwise it sets the new name and
 * returns the dimension.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Databases.Edit
{
    public class EditDimensionsService : IEditDimensionsService
    {
        public EditDimensionsService(ISyncSqlConnectionCache connectionCache)
        {
            ConnectionCache = connectionCache;
        }

        private ISyncSqlConnectionCache ConnectionCache { get; }

        public Result<AbstractDimension> Rename(Project design, System.Guid globalId, DimensionName name)
        {
            var designFacade = GetDesignFacade(design);
            var dimMaybe = designFacade.Dimensions.GetByGlobalId(globalId);

            if (dimMaybe.HasNoValue)
                return Result.Failure<AbstractDimension>($"Dimension with global id '{globalId}' could not be found.");

            var dim = dimMaybe.Value;

            if (dim.Name == name)
                return Result.Failure<AbstractDimension>($"Cannot rename dimension to '{name}'. The name has not changed.");

            // This check runs after the unchanged-name test, so renaming to the current name
            // reports that the name has not changed rather than that it is not unique.
            if (designFacade.Dimensions.Any(d => d.Name == name))
                return Result.Failure<AbstractDimension>($"Cannot rename dimension to '{name}'. The name is not unique.");

            // The dimension found through the facade is changed in place. Nothing here saves the
            // design.
            dim.Name = name;

            return dim;
        }

        private IDesignFacade GetDesignFacade(Project design)
        {
            return new DesignFacade(design, ConnectionCache);
        }
    }
}
