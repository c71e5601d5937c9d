/*
 * Exposes the parameters of custom actions over HTTP, with each action delegating to
 * AppContext.Master.Parameters. It covers delete, moving a parameter up or down in sequence,
 * listing a page for one custom action, create, update and bulk import. Create, update and import
 * read each parameter back by id after writing, so responses show the stored record. Import treats
 * the parameter name as the key within a custom action, updating a match and creating otherwise.
 */
using Dorlavex.Master.Contexts.CustomActionsParameters;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    public class ParametersController : BaseApiController
    {
        [HttpDelete]
        public void Delete(int id)
        {
            AppContext.Master.Parameters.Delete(id);
        }

        [HttpPut]
        [Route("api/parameters/{id}/demote")]
        public void Demote(int id)
        {
            AppContext.Master.Parameters.DemoteInSequence(id);
        }

        [HttpGet]
        [Route("api/custom-actions/{integrationID}/parameters")]
        public IEnumerable<Parameter> GetForCustomAction(int integrationID, string sortColumn = null, bool? sortDescending = null, int skip = 0, int take = 0)
        {
            // Omitted query values fall back to skip 0, take 0 and ascending order, since a null
            // sortDescending becomes false.
            var request = new PageRequest
            {
                SortColumn = sortColumn,
                SortDescending = sortDescending ?? false,
                Skip = skip,
                Take = take
            };

            var results = AppContext.Master.Parameters.GetAllForCustomAction(request, integrationID);

            AddEnumerableHeaders(results.TotalCount);

            return results.Results;
        }

        [HttpPost]
        public Parameter Post(Parameter model)
        {
            AppContext.Master.Parameters.Create(model, false);

            // The parameter is read back by model.ID as it stands after Create.
            return AppContext.Master.Parameters.GetByID(model.ID);
        }

        [HttpPut]
        [Route("api/parameters/{id}/promote")]
        public void Promote(int id)
        {
            AppContext.Master.Parameters.PromoteInSequence(id);
        }

        [HttpPut]
        public Parameter Put(int id, [FromBody] Parameter parameter)
        {
            // The route id overrides any ID in the body, so the update always targets the
            // addressed parameter.
            parameter.ID = id;

            AppContext.Master.Parameters.UpdateParameter.Handle(new APIParameterUpdateCommand(parameter));

            return AppContext.Master.Parameters.GetByID(id);
        }

        [HttpPost]
        [Route("api/custom-actions/{id}/parameters/import")]
        public IEnumerable<Parameter> ImportParameters(int id, [FromBody] ImportParametersModel model)
        {
            var ids = new List<int>();
            foreach (var parameter in model.Parameters)
            {
                // Lookup is by name within the route's custom action. For example, importing
                // "Region" into action 5 updates its existing "Region" parameter, while any name
                // not yet present is created.
                var existingParameter = AppContext.Master.Parameters.GetByName(id, parameter.Name);
                // Every imported parameter is attached to the route's custom action, whatever the
                // body said.
                parameter.CustomActionID = id;
                if (existingParameter == null
                   )
                {
                    AppContext.Master.Parameters.Create(parameter, false);
                }
                else
                {
                    // Taking the existing ID makes the update command target the matched record.
                    parameter.ID = existingParameter.ID;

                    AppContext.Master.Parameters.UpdateParameter.Handle(new APIParameterUpdateCommand(parameter));
                }

                ids.Add(parameter.ID);
            }

            // Select is deferred: the GetByID reads happen when the response is enumerated, one
            // per imported parameter, in import order.
            return ids.Select(parameterId => AppContext.Master.Parameters.GetByID(parameterId));

        }
    }



    public class ImportParametersModel
    {
        public IEnumerable<Parameter> Parameters;
    }
}
