/*
 * Web API endpoints run SQL into a cached preview and page through it later. Both require the
 * Administration_SyncViews permission. POST stores the preview in the sync view preview cache and
 * returns its ID with the first page. GET then uses that ID with skip and take to fetch further
 * pages. Each action first swaps in a copied configuration so that error detail for the request is
 * shown only to local callers.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.Master.Handlers.SqlPreview;
using Dorlavex.Models;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers.API
{
	public class SqlPreviewsController : LegacyBaseSyncApiController
	{
		public class PostResponseModel
		{
			[JsonProperty("firstPage")]
			public TableResult FirstPage { get; set; }

			[JsonProperty("id")]
			public string ID { get; set; }
		}

		public class WrappedSqlModel
		{
			public string Sql { get; set; }
		}

		// GET: /api/sqlPreviews/ID
		[PascalCasing]
		[Route("api/sqlPreviews/{previewID}")]
		[LegacyExceptionFilter]
		public IHttpActionResult GetPreview(string previewID, int skip = 0, int take = Dorlavex.Constants.SqlPreviews.DEFAULT_PAGE_SIZE)
		{
			this.SetRequestConfigurationToIncludeErrorDetail();

			this.appContext.Master.Authorise("Administration_SyncViews");

			// skip must be zero or more and take at least one. For example, skip=0 with take=0
			// returns 400 before the cache is touched.
			if (skip < 0 || take < 1)
			{
				return this.BadRequest();
			}

			var preview = this.appContext.Cache.SyncViewPreviewCache.RetrievePreview(previewID);

			// An unknown or expired ID gets 410 Gone and a message naming the ID.
			if (preview == null)
			{
				this.ThrowExceptionWithMessage(HttpStatusCode.Gone,
					string.Format(Language.Preview_IsNoLongerAvailable, previewID));
			}

			return this.Ok(preview.GetPage(skip, take));
		}

		// POST: /api/sqlPreviews
		[PascalCasing]
		[Route("api/sqlPreviews")]
		[LegacyExceptionFilter]
		public object PostPreview([FromBody] WrappedSqlModel model, [FromUri] int? top = null)
		{
			this.SetRequestConfigurationToIncludeErrorDetail();
			this.appContext.Master.Authorise("Administration_SyncViews");

			try
			{
				// Stored with the fixed "[sync]" argument and the optional top limit. The
				// preview's view name becomes the ID that clients pass to GetPreview.
				SqlPreviewView preview = this.appContext.Cache.SyncViewPreviewCache.StorePreview("[sync]", model.Sql, top);
				return new PostResponseModel
				{
					ID = preview.ViewName,
					FirstPage = preview.GetPage(0, Dorlavex.Constants.SqlPreviews.DEFAULT_PAGE_SIZE)
				};
			}
			catch (SqlPreviewSetupException ex)
			{
				// Setup failures become 400 responses carrying the exception, and other exceptions
				// propagate.
				throw this.WrapExceptionInHttpResponse(HttpStatusCode.BadRequest, ex);
			}
		}

		private void SetRequestConfigurationToIncludeErrorDetail()
		{
			// The change is made on a copy that is then set on the request, which leaves the
			// shared application configuration untouched.
			var newConfig = this.Request.GetConfiguration().Copy();
			newConfig.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
			this.Request.SetConfiguration(newConfig);
		}
	}
}
