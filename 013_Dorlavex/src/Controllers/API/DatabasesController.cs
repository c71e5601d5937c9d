/*
 * Serves the api/databases Web API endpoints. Most of them read data about a single database: its
 * defined periods, dimension names, estimated build duration and post-build timestamp. One PATCH
 * endpoint writes a change, and only to one property. Collaborators come in through the
 * constructor, except for the dimension-name and build-duration helpers and the database context,
 * which are built from AppContext on each request. Where an endpoint checks authorisation, it does
 * so through the injected authoriser.
 */
using CSharpFunctionalExtensions;

using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Models.API;
using Dorlavex.Models.BFP;
using Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling;
using Dorlavex.Models.Swagger;
using static Dorlavex.Models.Swagger.SwaggerCommonResponsesAttribute;

using Shared.Exceptions;

using Swashbuckle.Examples;
using Swashbuckle.Swagger.Annotations;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web.Http;
using Dorlavex.Controllers.API.Databases;

namespace Dorlavex.Controllers.API {
	using Database = Dorlavex.Master.Models.Database;

	[RoutePrefix("api/databases")]
	[SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
	[SwaggerProduces("application/json")]
	[SwaggerConsumes("application/json")]
	public class DatabasesController : BaseApiController {

		#region Constructor
		public DatabasesController(
			IDatabaseAuthoriser databaseAuthoriser,
			IDefinedPeriodContext definedPeriodContext,
			IDatabaseRepository databaseRepository,
			IDatabaseMetadataProvider databaseMetadataProvider) {
			DatabaseAuthoriser = databaseAuthoriser;
			DefinedPeriodContext = definedPeriodContext;
			DatabaseRepository = databaseRepository;
			DatabaseMetadataProvider = databaseMetadataProvider;
		}
		#endregion
		#region Properties
		private IDatabaseAuthoriser DatabaseAuthoriser {
			get;
		}
		private IDefinedPeriodContext DefinedPeriodContext {
			get;
		}
		private IDatabaseRepository DatabaseRepository {
			get;
		}

		private IDatabaseMetadataProvider DatabaseMetadataProvider {
			get;
		}

		/// <summary>
		/// This is resolved from AppContext on every access rather than injected. Only Patch uses
		/// it, to persist the change.
		/// </summary>
		private Master.Contexts.Interfaces.IDatabaseContext DatabaseContext => AppContext.Master.Databases;
		#endregion

		#region Api
		[HttpGet, Route("")]
		[Description("Get all databases in the application.")]
		[SwaggerResponseRemoveDefaults]
		[SwaggerCommonResponses(null, ResponseTypes.None, null, null, null)]
		[SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiDatabaseExampleMultiple))]
		public IEnumerable<ApiDatabase> GetAll() {
			// The Select projection is lazy, so the conversion to ApiDatabase runs when the
			// response is serialised. This endpoint makes no authoriser call.
			return DatabaseRepository.GetAll_Mini(true).Select(databaseModel => ApiDatabase.FromContextModel(databaseModel));
		}

		[HttpGet, Route("{databaseID}/defined-periods")]
		[Description("List defined periods for a database.")]
		[SwaggerResponseRemoveDefaults]
		[SwaggerCommonResponses(null, ResponseTypes.None, null, null, "database")]
		[SwaggerResponseExample(HttpStatusCode.OK, typeof(ApiDefinedPeriodCollectionExample))]
		public IEnumerable<ApiDefinedPeriod> GetDefinedPeriods(int databaseID) {
			// Existence is checked before authorisation, so an unknown id yields NotFoundException
			// rather than an authorisation failure.
			if(DatabaseRepository.FindEntityByID(databaseID) == null) {
				throw new NotFoundException(typeof(Dorlavex.Models.Master.Database));
			}
			DatabaseAuthoriser.AuthoriseReadByID(databaseID);
			return DefinedPeriodContext.FindDatabaseDefinedPeriods(databaseID).Select(ApiDefinedPeriod.FromContextModel);
		}

		/// <summary>
		/// Gets the distinct list of non-period non-measure column names from all the
		/// sync imports that make up the specified database.
		/// </summary>
		/// <param name="databaseID">The database in question.</param>
		/// <returns>A collection or non-period FieldName strings.</returns>
		[HttpGet, Route("{databaseID}/dimension-names")]
		[Description("List the dimension names for a database.")]
		[SwaggerResponseRemoveDefaults]
		[SwaggerCommonResponses(null, ResponseTypes.None, null, null, "database")]
		public IEnumerable<string> GetDimensionNames(int databaseID) {
			// The helper is created per request over the shared AppContext. This method makes no
			// authoriser call of its own.
			var dimensionNamesForDatabase = new GetDimensionNamesForDatabase(AppContext);
			return dimensionNamesForDatabase.GetDimensionNames(databaseID);
		}
		/// <summary>
		/// Gets the estimated build time for a database.
		/// </summary>
		/// <param name="databaseID">The database in question.</param>
		/// <returns>The estimate.</returns>
		[HttpGet, Route("{databaseID}/estimated-build-duration")]
		[Description("Gets the estimated build duration for a database as a timespan.")]
		[SwaggerResponseRemoveDefaults]
		[SwaggerCommonResponses(null, ResponseTypes.None, null, null, "database")]
		public TimeSpan? GetEstimatedBuildDuration(int databaseID) {
			var lastBuildDurationCalculator = new LastBuildDurationCalculator(AppContext.Master.LogBuild);
			// GetBuildDuration returns a Maybe. Map casts the value to TimeSpan? so that
			// GetValueOrDefault gives null when there is no duration, instead of TimeSpan.Zero.
			return lastBuildDurationCalculator.GetBuildDuration(databaseID).Map(ts => (TimeSpan?)ts).GetValueOrDefault();
		}

		[HttpGet, Route("{databaseId}/post-build-modified-on")]
		[Description("Gets the PostBuildModifiedOn value from the options table for the database or null if it doesn't exist.")]
		[SwaggerResponseRemoveDefaults]
		[SwaggerCommonResponses(null, ResponseTypes.None, null, null, "database")]
		public BudgetPublishResponse GetPostBuildModifiedOn(int databaseID) {
			DatabaseAuthoriser.AuthoriseReadByID(databaseID);
			var value = DatabaseMetadataProvider.GetMetadata(databaseID).PostBuildModifiedOn;
			// When PostBuildModifiedOn is null, the response still wraps null instead of failing.
			// Otherwise the value is formatted with a 24-hour clock and no time zone.
			return value == null ? new BudgetPublishResponse(null) : new BudgetPublishResponse(value.Value.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		[HttpPatch, Route("{databaseID}")]
		public Database Patch([FromUri] int databaseID, [FromBody] Microsoft.AspNet.OData.Delta<Database> delta) {
			// Design rights are checked before the lookup, so an unauthorised caller is rejected
			// even for an id that does not exist.
			DatabaseAuthoriser.AuthoriseDesignByID(databaseID);
			var database = DatabaseRepository.GetByID(databaseID);
			if (database == null) {
				throw new NotFoundException(typeof(Database));
			}
			// An empty delta returns the stored database unchanged, and the database context is
			// never updated.
			if (!delta.GetChangedPropertyNames().Any()) {
				//Nothing to change
				return database;
			}
			// Count() > 1 is evaluated first, so Single() only runs when exactly one property
			// changed. For example, a delta that changes both BuildViewsStrategy and another
			// property has a count of 2 and is rejected. A delta that changes only
			// BuildViewsStrategy passes both tests.
			if (delta.GetChangedPropertyNames().Count() > 1 || delta.GetChangedPropertyNames().Single() != nameof(Database.BuildViewsStrategy)) {
				throw new NotAuthorisedException("Cannot update specified Database properties.");
			}
			// The delta is applied to the loaded entity and then saved. The patched instance is
			// returned to the caller.
			delta.Patch(database);
			DatabaseContext.Update(database);
			return database;
		}

		#endregion

	}


}
