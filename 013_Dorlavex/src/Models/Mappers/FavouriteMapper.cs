/*
 * Fills Web API favourites from master favourites, and translates JSON Patch documents written
 * against the API favourite into patches against the master model. PopulateWebApiFromMaster writes
 * onto an existing object, so callers such as the user-favourite mapper can add their own fields
 * afterwards. The patch conversion builds a fresh AutoMapper configuration on every call.
 */
using AutoMapper;
using Dorlavex.Models.API;
using Dorlavex.QueryModels;
using System.Linq;

namespace Dorlavex.Models.Mappers
{
    public static class FavouriteMapper
    {
        public static void PopulateWebApiFromMaster(WebApi.Favourite apiFavourite, Master.Favourite masterFavourite, Master.DorlavexMaster master)
        {
            // Map favourite in separate method so it can be reused for UserFavourites.

            apiFavourite.DatabaseID = masterFavourite.DatabaseID;
            // The description is read from the notes inside the parsed query XML, so QueryXml and
            // its Fave section must be present.
            apiFavourite.Description = masterFavourite.QueryXml.Fave.Notes;
            apiFavourite.Folders = masterFavourite.Folders.Select(f => f.Name).ToList();
            apiFavourite.HasComments = masterFavourite.HasComments;
            apiFavourite.ID = masterFavourite.ID;
            apiFavourite.IsAlert = masterFavourite.QueryXml.IsAlert();
            // Availability is checked against the master at mapping time, so it reflects the
            // database's current readiness.
            apiFavourite.IsAvailable = master.DatabaseIsReady(masterFavourite.Database);
            apiFavourite.Name = masterFavourite.Name;
            apiFavourite.OwnerID = masterFavourite.OwnerID;
            // A favourite with no solution gets a null SolutionName rather than an exception.
            apiFavourite.SolutionName = masterFavourite.Solution?.Name;
            apiFavourite.ModifiedOn = masterFavourite.ModifiedOn;
        }

        public static Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<Dorlavex.Master.Models.Favourite> PatchMasterFromPatchWebApi(Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<ApiFavourite> apiFavourite)
        {
            // Maps are declared for the document, its operations and the favourite type itself, so
            // AutoMapper can convert the nested operation list as well as the outer document.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<ApiFavourite>, Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<Dorlavex.Master.Models.Favourite>>();
                cfg.CreateMap<Microsoft.AspNetCore.JsonPatch.Operations.Operation<ApiFavourite>, Microsoft.AspNetCore.JsonPatch.Operations.Operation<Dorlavex.Master.Models.Favourite>>();
                cfg.CreateMap<ApiFavourite, Dorlavex.Master.Models.Favourite>();
            }).CreateMapper();

            return mapper.Map<Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<Dorlavex.Master.Models.Favourite>>(apiFavourite);
        }
    }
}
