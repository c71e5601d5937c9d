/*
 * Maps sync sources between Sync.Source and the Web API Source. The master context passed to the
 * constructor is used only to find the solutions linked to a source, and their names are returned
 * sorted. The item count comes from the source's Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Shared.Extensions;

namespace Dorlavex.Models.Mappers
{
    public class SourceMapper : WebApiToMasterMapper<WebApi.Source, Sync.Source>
    {
        Master.DorlavexMaster MasterContext;

        public SourceMapper(Master.DorlavexMaster master)
        {
            MasterContext = master;
        }

        public override WebApi.Source MasterToWebApi(Sync.Source masterModel, List<string> includes = null)
        {

            // The private overload does the plain property copy, and the override adds the derived
            // fields on top of it.
            var output = MasterToWebApi(masterModel);

            output.SyncItemsCount = masterModel.Items.Count();
            
            // Sorting by name keeps the order of the linked solution names stable between calls.
            output.LinkedSolutionNames = masterModel.GetLinkedSolutions(MasterContext).OrderBy(s => s.Name).Select(s => s.Name).ToList();

           return output;
        }

        public override Sync.Source WebApiToMaster(WebApi.Source apiModel, List<string> properties = null)
        {
            var output = new Sync.Source();
            CopyWebApiPropertiesToMaster(apiModel, output, properties);
            return output;
        }

        private WebApi.Source MasterToWebApi(Sync.Source masterModel)
        {
            var output = new WebApi.Source();
            output.CopyProperties(masterModel);
            return output;
        }
    }
}
