using Dorlavex.Master.DataProvenance;
using Dorlavex.SharedModels;

using System.Web.Http;

namespace Dorlavex.Controllers.API {
	/// <summary>
	/// Dependency graphs in two directions: "uses-what" follows what an item depends on,
	/// "where-used" follows what depends on it. Not every item type has both routes.
	/// </summary>
	[RoutePrefix("api/data-provenance")]
	public class ProvenanceController : BaseApiController {
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ProvenanceController"/> class.
		/// </summary>
		public ProvenanceController(IAuthorisationRequestor authorisationRequestor, IProvenanceHelper provenanceHelper) {
			AuthorisationRequestor = authorisationRequestor;
			ProvenanceHelper = provenanceHelper;
		}
		#endregion

		#region Properties

		private IAuthorisationRequestor AuthorisationRequestor { get; }
		private IProvenanceHelper ProvenanceHelper { get; }

		#endregion

		#region Api

		/// <summary> Get a graph of what a database depends on.</summary>
		[HttpGet, Route("databases/{id}/uses-what")]
		public Graph<Dependency> DatabaseUsesWhat(int id, [FromUri] DependencyGraphOptions options = null) {
			// Authorisation comes first, so a caller who is not a superuser gets no graph, even
			// for an unknown ID.
			Authorise();
			// When no options are sent, default options are used, so the helper never receives
			// null.
			return ProvenanceHelper.UsesWhat(DependencyRequestType.Database, id, options ?? new DependencyGraphOptions());
		}

		/// <summary> Get a graph of what a sync view depends on.</summary>
		[HttpGet, Route("sync-views/{id}/uses-what")]
		public Graph<Dependency> SyncViewUsesWhat(int id, [FromUri] DependencyGraphOptions options = null) {
			Authorise();
			return ProvenanceHelper.UsesWhat(DependencyRequestType.SyncView, id, options ?? new DependencyGraphOptions());
		}
		/// <summary> Get a graph of what a sync view is used by.</summary>
		[HttpGet, Route("sync-views/{id}/where-used")]
		public Graph<Dependency> SyncViewWhereUsed(int id, [FromUri] DependencyGraphOptions options = null) {
			Authorise();
			return ProvenanceHelper.WhereUsed(DependencyRequestType.SyncView, id, options ?? new DependencyGraphOptions());
		}

		/// <summary> Get a graph of what a sync item is used by.</summary>
		[HttpGet, Route("sync-items/{id}/where-used")]
		public Graph<Dependency> SyncItemWhereUsed(int id, [FromUri] DependencyGraphOptions options = null) {
			Authorise();
			return ProvenanceHelper.WhereUsed(DependencyRequestType.SyncItem, id, options ?? new DependencyGraphOptions());
		}

		/// <summary> Get a graph of what a sync source depends on.</summary>
		[HttpGet, Route("sync-sources/{id}/uses-what")]
		public Graph<Dependency> SyncSourceUsesWhat(int id, [FromUri] DependencyGraphOptions options = null) {
			Authorise();
			return ProvenanceHelper.UsesWhat(DependencyRequestType.SyncSource, id, options ?? new DependencyGraphOptions());
		}

		/// <summary> Get a graph of what a sync source is used by.</summary>
		[HttpGet, Route("sync-sources/{id}/where-used")]
		public Graph<Dependency> SyncSourceWhereUsed(int id, [FromUri] DependencyGraphOptions options = null) {
			Authorise();
			return ProvenanceHelper.WhereUsed(DependencyRequestType.SyncSource, id, options ?? new DependencyGraphOptions());
		}

		/// <summary>
		/// Every endpoint here needs a superuser, whatever item is asked for. Each one calls this
		/// before touching the helper.
		/// </summary>
		private void Authorise() {
			AuthorisationRequestor.AuthoriseSuperuser();
		}

		#endregion
	}
}
