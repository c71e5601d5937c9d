/*
 * Builds the navigation menu lists of dashboards, databases and presentations visible to the user
 * in AppContext.Master.User, mapping each to a small API item. Dashboards and presentations are
 * plain projections; the database list joins the database repository with the user's own
 * per-database records and the metadata cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Shared.Web.ActionFilters;
using Dorlavex.Models.Swagger;
using Dorlavex.Master.Models;
using Dorlavex.Master;
using Dorlavex.Models.API;
using Dorlavex.Master.Contexts;
using System.Web.Http.Description;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Models;
namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/menu")]
	[SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
	public class HamburgerMenuController : BaseApiController
	{
		public HamburgerMenuController(IPresentationContext presentationContext, IDatabaseRepository databaseRepository)
		{
			PresentationContext = presentationContext;
			DatabaseRepository = databaseRepository;
		}

		IPresentationContext PresentationContext { get; }
		IDatabaseRepository DatabaseRepository { get; }

		[HttpGet, Route("dashboards")]
		[Description("Fetch all dashboards that are visible to the currently logged in user")]
		public IEnumerable<ApiMenuItem> UserDashboards_GetAllForUser()
		{
			var dashboards = AppContext.Master.DashboardRepository.GetAllForUser(AppContext.Master.User.ID);

			// Select is lazy here, so the mapping runs when the response enumerates it.
			return dashboards.Select(d => new ApiMenuItem
			{
				ID = d.ID,
				Name = d.Name,
				Description = d.Description,
				OwnerID = d.OwnerID
			});
		}

		[HttpGet, Route("databases")]
		[Description("Fetch all databases that are visible to the currently logged in user")]
		public IEnumerable<ApiUserDatabaseMenuItem> UserDatabases_GetAllForUser(bool includeOwners = false)
		{
			var databases = DatabaseRepository.GetAllForUser_Mini(AppContext.Master.User.ID);
			var userDatabases = AppContext.Master.UserDatabase.FindByUserID(UserId.From(AppContext.Master.User.ID));

			// ToList runs the projection now, so each database's cache lookup and optional owner
			// query happen once per request rather than on every enumeration.
			return databases.Select(d =>
			{
				var metadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(d.Name);
				// The user's record for this database is found by matching DatabaseID; it supplies
				// the per-user Sequence and ModifiedOn.
				var userDatabase = userDatabases.FirstOrDefault(u => u.DatabaseID == d.ID);

				// LastVerified takes the value stored on the database and falls back to the
				// metadata's LastBuiltOffset only when that value is null. Owners is filled only
				// when includeOwners is true, which it is not by default.
				return new ApiUserDatabaseMenuItem
				{
					ID = d.ID,
					GlobalId = d.GlobalID,
					DisplayName = d.Title,
					IsAvailable = metadata.IsAvailable,
					Sequence = userDatabase.Sequence,
					Type = d.Type,
					ModifiedOn = userDatabase.ModifiedOn,
					LastBuilt = metadata.LastBuilt,
					LastVerified = d.LastVerified ?? metadata.LastBuiltOffset,
					Owners = includeOwners ? AppContext.Master.Databases.GetOwnersForDatabase(d.ID) : null
				};
			}).ToList();
		}

		[HttpGet, Route("presentations")]
		[Description("Fetch all presentations that are visible to the currently logged in user")]
		public IEnumerable<ApiMenuItem> UserPresentations_GetAllForUser()
		{
			var presentations = PresentationContext.GetAllForUser(AppContext.Master.User.ID);

			return presentations.Select(d => new ApiMenuItem
			{
				ID = d.ID,
				Name = d.Name,
				Description = d.Description,
				OwnerID = d.OwnerID
			});
		}
	}
}
