/*
 * Maps solutions between the master entity and the Web API model. Master-to-API copies matching
 * properties, then adds counts of the solution's dashboards, databases, favourites, exports and
 * connectors. API-to-master copies through the base class helper, limited by the optional property
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Models.Mappers
{
	public class SolutionMapper : WebApiToMasterMapper<WebApi.Solution, Master.Solution>
	{
		public override WebApi.Solution MasterToWebApi(Master.Solution masterModel, List<string> includes = null)
		{
			var output = MasterToWebApi(masterModel);
			// Each count enumerates its navigation collection, so these collections must be
			// non-null.
			output.DashboardsCount = masterModel.Dashboards.Count();
            output.DatabasesCount = masterModel.Databases.Count();
            output.FavouritesCount = masterModel.Favourites.Count();
            // The custom actions count is taken from the Exports collection.
            output.CustomActionsCount = masterModel.Exports.Count();
            output.ConnectorsCount = masterModel.DorlavexConnects.Count();
            
            return output;
		}

		public override Master.Solution WebApiToMaster(WebApi.Solution apiModel, List<string> properties = null)
		{
            var output = new Master.Solution();
            CopyWebApiPropertiesToMaster(apiModel, output, properties);
			
			return output;
		}

        private WebApi.Solution MasterToWebApi(Master.Solution masterModel)
        {
            var output = new WebApi.Solution();
            output.CopyProperties(masterModel);
            return output;
        }
    }
}
