/*
 * Web API endpoints under api/subscriptions create, read, update and delete subscriptions,
 * unsubscribe by token, and queue a test run of a subscription. Before each request the JSON
 * formatter switches to settings that translate global identifiers through the injected lookup.
 * The same lookup turns a user identifier in a query into a user ID. Create and Update write
 * through the subscribe context and then read the stored subscription back. Test runs are queued
 * through the Hangfire subscription, and their job IDs are cached per session so that only one
 * test per entity and user is active at a time.
 */
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Dorlavex.Hangfire;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Models;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Subscriptions;
using Dorlavex.Models.WebApi;
using Dorlavex.Models.WebApi.Mediator;
using Dorlavex.Security;
using Shared.App.Session;
using Shared.Cache;
using Shared.Context;
using Shared.Exceptions;
using Shared.Web.ActionFilters;
using Shared.Xml;
using ISubscription = Dorlavex.Hangfire.ISubscription;

namespace Dorlavex.Controllers.API
{
	[RoutePrefix("api/subscriptions")]
	[DorlavexExceptionFilter]
	[OperationNaming]
	public class SubscriptionsController : ApiController
	{
		private ISubscription HangfireSubscription { get; }
		private IJobHelper JobHelper { get; }
		private ISubscribeContext Subscribes { get; }
		private ISubdomainProvider SubdomainProvider { get; }
		private HttpContextBase HttpContextBase { get; }
		private Master.Contexts.ILicenceSettingContext LicenceSettings { get; }
		private Master.Repositories.ISystemSettingRepository SystemSettings { get; }
		private Identity.IConnectionStrings ConnectionStrings { get; }
		private Identity.IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

		public SubscriptionsController(ISubscription hangfireSubscription, ISubscribeContext subscribeContext, ISubdomainProvider subdomainProvider, IJobHelper jobHelper, HttpContextBase httpContextBase, Master.Contexts.ILicenceSettingContext licenceSettings, Master.Repositories.ISystemSettingRepository systemSettings, Identity.IConnectionStrings connectionStrings, Identity.IGlobalIdentifierLookup globalIdentifierLookup)
		{
			Subscribes = subscribeContext;
			SubdomainProvider = subdomainProvider;
			Subscribes = subscribeContext;
			HangfireSubscription = hangfireSubscription;
			JobHelper = jobHelper;
			HttpContextBase = httpContextBase;
			LicenceSettings = licenceSettings;
			SystemSettings = systemSettings;
			ConnectionStrings = connectionStrings;
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		protected override void Initialize(System.Web.Http.Controllers.HttpControllerContext controllerContext)
		{
			// Runs before base.Initialize. It replaces the formatter's settings with the standard
			// settings wrapped so that global identifiers are converted through the lookup.
			controllerContext.Configuration.Formatters.JsonFormatter.SerializerSettings = Identity.GlobalIdentifierConverter.AsSerializerSettings(GlobalIdentifierLookup, Dorlavex.Json.StandardJsonSerializerSettings.Settings);
			base.Initialize(controllerContext);
		}

		[HttpPost]
		[Route("")]
		public Subscribe Create(Subscribe model)
		{
			Subscribes.Create(model);

			// Reads back by the ID left on the model after Create, so the response reflects what
			// was stored.
			return Subscribes.GetByID(model.ID);
		}

		[HttpDelete]
		[AllowAnonymous]
		[OverrideAuthentication]
		[Route("unsubscribe")]
		public void Delete(string token)
		{
			// Looked up before the delete so the unsubscribe metric still has the subscription's
			// details. The endpoint skips authentication, and the token alone selects the
			// subscription.
			var deletedSubscription = Subscribes.GetSubscriptionModelUsingToken(token);

			Subscribes.DeleteUsingToken(token);

			HangfireSubscription.SendHealthCheckUnsubscribeMetric(SystemSettings, LicenceSettings, deletedSubscription, ConnectionStrings.MasterConnectionString);
		}

		[HttpDelete]
		[Route("{id}")]
		public void Delete(int id)
		{
			Subscribes.Delete(id);
		}

		protected Identity.UserId LookupUserId(Identity.GlobalIdentifier userId)
		{
			// The request path is passed along with the lookup when the global identifier is
			// converted.
			return Identity.UserId.From(userId.ToId<Identity.UserId>(GlobalIdentifierLookup, Request.RequestUri.AbsolutePath));
		}

		[Route("")]
		[HttpGet]
		public Subscribe GetSubscriptionByIDAndUserID(int? favouriteID, Identity.GlobalIdentifier userID, int? dashboardID)
		{
			return this.Subscribes.GetSubscriptionByIDAndUserID(favouriteID, LookupUserId(userID), dashboardID);
		}

		[Route("{subscriptionID}")]
		[HttpGet]
		public Subscribe GetSubscriptionByID(int subscriptionID)
		{
			return Subscribes.GetByID(subscriptionID);
		}

		[HttpPost]
		[Route("test")]
		public void Test(TestSubscription model)
		{
			// Null when there is no HTTP context or no session, and that value is still used as
			// the cache's session key.
			var httpSessionID = HttpContextBase?.Session?.SessionID;

			// The key uses the favourite ID, or the dashboard ID if there is none, plus the user
			// ID. FavouriteID 12 and UserID 3 give subscriptionTest_12_3. If both IDs are null the
			// middle part is empty.
			var cacheEntityIdentifier = $"subscriptionTest_{((long?)model.FavouriteID ?? model.DashboardID).ToString()}_{model.UserID.ToString()}";

			// A cached job ID blocks a new test only while that job is still enqueued, processing
			// or scheduled. Once it finishes, the test can be queued again.
			if (InProcCache.TryGetAs<string>(httpSessionID, nameof(SubscriptionsController), cacheEntityIdentifier, out var jobID) && JobHelper.IsJobEnqueuedProcessingOrScheduled(jobID))
			{
				throw new NotValidException(null, null, "SUBSCRIPTION_TEST_ALREADY_RUNNING_FOR_THIS_ENTITY_AND_USER");
			}

			// The job ID returned by the queue call replaces any earlier entry for this key.
			InProcCache.Set(httpSessionID, nameof(SubscriptionsController), cacheEntityIdentifier, HangfireSubscription.QueueTestSubscription(model, SubdomainProvider.Subdomain));
		}

		[HttpPut]
		[Route("{id}")]
		public Subscribe Update(int id, [FromBody] Subscribe model)
		{
			// The route ID overrides whatever ID the body carried.
			model.ID = id;

			Subscribes.Update(model, false);

			return Subscribes.GetByID(id);
		}
	}
}
