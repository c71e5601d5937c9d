/*
 * Re-types a JSON Patch document written against the API dashboard so it targets the master
 * Dashboard, using an AutoMapper configuration built on every call.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Dorlavex.Master.Models;
using Dorlavex.Models.API;

namespace Dorlavex.Models.Mappers
{
    public static class DashboardMapper
    {
        public static JsonPatchDocument<Dashboard> PatchMasterFromPatchWebApi(JsonPatchDocument<ApiDashboard> apiFavourite)
        {
            return new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<JsonPatchDocument<ApiDashboard>, JsonPatchDocument<Dashboard>>();
                // The document holds generic operations, so the operation type needs its own map
                // as well as the document and model maps.
                cfg.CreateMap<Microsoft.AspNetCore.JsonPatch.Operations.Operation<ApiDashboard>, Microsoft.AspNetCore.JsonPatch.Operations.Operation<Dashboard>>();

                cfg.CreateMap<ApiDashboard, Dashboard>();
            }).CreateMapper().Map<JsonPatchDocument<Dashboard>>(apiFavourite);
        }
    }
}
