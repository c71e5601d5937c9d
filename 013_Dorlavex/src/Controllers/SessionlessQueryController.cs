/*
 * Serves query requests for favourites, dashboard widgets and presentation widgets under a
 * read-only session, and lets callers who are not signed in run shared favourites and dashboard
 * widgets. For those callers the favourite and widget actions check external access, call
 * ImpersonateForQuery with the item's owner, and reject any query that differs from the stored
 * favourite or widget. Widget requests either hand a nested model to a separately built
 * WidgetController or go through ExecuteQueryForWidget, which can answer summary charts from a
 * cached value per user and widget. Each action catches every exception and returns it as a JSON
 * error result.
 */
using System;
using System.Web.Mvc;
using Shared.Email;
using Dorlavex.Branding;
using Dorlavex.Constants;
using Dorlavex.Identity;
using Dorlavex.App;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings;
using Dorlavex.Models;
using Dorlavex.Models.QueryExecution;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Json;
using Dorlavex.ProcessedQueryResult.ResultModels;
using Dorlavex.QueryModels;
using Dorlavex.Security.Filters;
using Dorlavex.SharedModels;
using Dorlavex.ViewModels;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.App.Session;

namespace Dorlavex.Controllers
{
	/// <summary>
	/// With read-only session state, ASP.NET MVC does not take the exclusive session lock, so
	/// several query requests from one browser can run at the same time, but they cannot write to
	/// the session.
	/// </summary>
	[SessionState(System.Web.SessionState.SessionStateBehavior.ReadOnly)]
	public class SessionlessQueryController : QueryController
	{
		/// <summary>
		/// Initialise controller. Creates a requested controller and returns it.
		/// </summary>
		/// <param name="calendarContext">Calendar Context.</param>
		/// <param name="logRecentContext">Log Recent Context</param>
		/// <param name="getQueryHandler">Query Handler</param>
		/// <param name="licenceSettingContext">Licence setting context.</param>
		public SessionlessQueryController(
				IWidgetContext widgetContext,
				ILogRecentContext logRecentContext,
				ICalendarContext calendarContext,
				IDefinedPeriodContext definedPeriodContext,
				Shared.CQS.IQueryHandler<Handlers.GetQueryQuery, Dorlavex.QueryModels.QueryXml> getQueryHandler,
				ILicenceSettingContext licenceSettingContext,
				IAuthorisationRequestor authorisationRequestor,
				IFavouriteContext favourites,
				IFeatureFlagRepository featureFlagRepository,
				IProfileSettingContext profileSettings,
				IApplicationErrorLogger applicationErrorLogger,
				IPresentationWidgetContext presentationWidgetContext,
				ISmtpSender smtpSender,
				ISmtpMessageFactory smtpMessageFactory,
				IBrandProvider brandProvider,
				IStaticAssetsProvider staticAssetsProvider,
				IUserSettingRepository userSettingRepository,
				IDatabaseAuthoriser databaseAuthoriser,
				IWidgetValueCacheContext widgetValueCacheContext,
				IDashboardRepository dashboardRepository,
				IDatabaseRepository databaseRepository,
				ISettingValueRepository settingValueRepository,
				IGlobalIdentifierLookup globalIdentifierLookup,
				ISubdomainProvider subdomainProvider
			) : base(calendarContext, logRecentContext, getQueryHandler, licenceSettingContext, authorisationRequestor, favourites, featureFlagRepository, profileSettings, applicationErrorLogger, smtpSender, smtpMessageFactory, brandProvider, staticAssetsProvider, userSettingRepository, databaseAuthoriser, databaseRepository, settingValueRepository, globalIdentifierLookup, subdomainProvider)
		{
			// The base constructor does not receive the defined-period, widget,
			// presentation-widget, widget-value-cache or dashboard dependencies, so they are kept
			// here, along with this class's own copies of the licence, favourite and feature-flag
			// dependencies.
			DefinedPeriodContext = definedPeriodContext;
			WidgetContext = widgetContext;
			LicenceSettingContext = licenceSettingContext;
			Favourites = favourites;
			PresentationWidgetContext = presentationWidgetContext;
			WidgetValueCacheContext = widgetValueCacheContext;
			DashboardRepository = dashboardRepository;
			FeatureFlagRepository = featureFlagRepository;
		}

		private IDefinedPeriodContext DefinedPeriodContext { get; }
		private IWidgetContext WidgetContext { get; }
		private ILicenceSettingContext LicenceSettingContext { get; }
		private IFavouriteContext Favourites { get; }
		private IPresentationWidgetContext PresentationWidgetContext { get; }
		private IWidgetValueCacheContext WidgetValueCacheContext { get; }
		private IDashboardRepository DashboardRepository { get; }
		private IFeatureFlagRepository FeatureFlagRepository { get; }

		/// <summary>
		/// Run a query required for a Favourite which can be shared publically.
		/// </summary>
		/// <returns>JSON result containing the status of the request and a table with the Favourite HTML (since it's a table response).</returns>
		[DorlavexAuthoriseAnonymous]
		[HttpPost]
		public ActionResult EmbeddedFavouriteQuery(int favouriteID, string query, Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest tableRequest)
		{
			try
			{
				// The favourite is loaded before the sign-in check because the anonymous path
				// needs it both for the access test and for the owner lookup.
				var favourite = Favourites.GetByID(favouriteID, true, true);

				QueryXml queryXml;

				// Only anonymous callers are checked and impersonated here; signed-in users run
				// the query under their own context.
				if (!IsUserSignedIn)
				{
					if (!IsExternalAccessAllowed(favourite, "Favourite")) throw new Exception(Language.YouAreNotAuthorisedToViewThisFavourite);

					var favOwner = Favourites.GetOwner(favourite.ID);
					AppContext.Master.ImpersonateForQuery(favOwner);
				}

				// This check runs for both anonymous and signed-in callers, after any
				// impersonation, so an empty query fails even on a shared favourite.
				if (string.IsNullOrWhiteSpace(query)) throw new Exception(Language.QueryIsInvalid);

				queryXml = QueryContext.ConvertFromJsonString(query);

				// Anonymous callers must send exactly the stored favourite query; signed-in users
				// may send a modified one.
				if (!IsUserSignedIn && !Favourites.IsFavouriteQueryMatchPersistedFavourite(queryXml, favourite))
				{
					throw new Exception(Language.UnauthorisedQueryModification);
				}

				return new EmbeddedFavouriteQueryHandler(this, queryXml, favourite, tableRequest).Result.ToMvcResult();
			}
			catch (Exception ex)
			{
				// The authorisation and validation failures thrown above also end up here, so the
				// client always receives a JSON error rather than an HTTP error page.
				return ExceptionJsonNetResult(ex, null);
			}
		}

		/// <summary>
		/// Run a query required for a widget.
		/// </summary>
		/// <returns>JSON result containing the status of the request and a table with the widget HTML (since it's a table response).</returns>
		[DorlavexAuthoriseAnonymous]
		[HttpPost]
		public ActionResult WidgetQuery(int widgetID, string query, Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest tableRequest, WidgetViewModel nestedWidgetModel)
		{
			try
			{
				// Both lookups use the same widget ID: the dashboard supplies the external-access
				// check and the owner, and the widget supplies the stored query used in the match
				// checks below.
				var widget = WidgetContext.GetByID(widgetID);
				var dashboard = DashboardRepository.GetByWidgetId(widgetID);

				if (!IsUserSignedIn)
				{
					if (!IsExternalAccessAllowed(dashboard, "Dashboard")) throw new Exception(Language.YouAreNotAuthorisedToViewThisDashboard);

					var owner = DashboardRepository.GetDashboardOwnerForWidget(widgetID);
					AppContext.Master.ImpersonateForQuery(owner);
				}

				// Check to see first if this is a nested report we are dealing with
				if (nestedWidgetModel?.DashboardID > 0)
				{
					// This branch is reached only when a nested model arrives with a positive
					// DashboardID; a null model or null ID makes the lifted comparison false and
					// falls through to the basic path. Anonymous callers must send the three
					// nested queries that match the stored widget, and each missing query is
					// passed as null.
					if (!IsUserSignedIn && !WidgetContext.IsNestedWidgetQueriesMatchWidget(nestedWidgetModel.Query1?.Query, nestedWidgetModel.Query2?.Query, nestedWidgetModel.Query3?.Query, widget))
					{
						throw new Exception(Language.YouAreNotAuthorised);
					}

					// The nested request is delegated to a WidgetController that shares this
					// request's context, passing the widget's ModifiedOn and false.
					return CreateWidgetController(LicenceSettingContext, DefinedPeriodContext)
						.Nested(nestedWidgetModel, widget.ModifiedOn, false);
				}


				// This is the basic mode of operation
				if (string.IsNullOrWhiteSpace(query)) throw new Exception(Language.QueryIsInvalid);

				var queryXml = QueryContext.ConvertFromJsonString(query);

				// Signed-in users skip this match, so their queries are executed as sent, though
				// they can be cached only when they match, as shown in ExecuteQueryForWidget.
				if (!IsUserSignedIn && !WidgetContext.IsWidgetQueryMatchPersistedWidget(queryXml, widget))
				{
					throw new Exception(Language.UnauthorisedQueryModification);
				}

				return ExecuteQueryForWidget(queryXml, widget, tableRequest);
			}
			catch (Exception ex)
			{
				return ExceptionJsonNetResult(ex, null);
			}
		}

		/// <summary>
		/// Anonymous requests get past the attribute but are rejected by the first statement, so
		/// only signed-in users reach the query.
		/// </summary>
		[DorlavexAuthoriseAnonymous]
		[HttpPost]
		public ActionResult PresentationWidgetQuery(int widgetID, string query, Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest tableRequest)
		{
			try
			{
				if (!IsUserSignedIn) throw new Exception(Language.YouAreNotAuthorised);

				if (string.IsNullOrWhiteSpace(query)) throw new Exception(Language.QueryIsInvalid);

				var queryXml = QueryContext.ConvertFromJsonString(query);

				var presentationWidget = PresentationWidgetContext.GetByID(widgetID);

				// A presentation widget with no DatabaseID is run against database ID 0 through
				// default(int).
				return DynamicQueryHandler.ForMvcController(this, queryXml, presentationWidget.DatabaseID ?? default(int), tableRequest, null).Result.ToMvcResult();
			}
			catch (Exception ex)
			{
				return ExceptionJsonNetResult(ex, null);
			}
		}

		/// <summary>
		/// Returns a cached payload when the database has not changed since it was stored;
		/// otherwise it runs the widget query and, when caching is allowed, stores the new result.
		/// </summary>
		private ActionResult ExecuteQueryForWidget(Dorlavex.QueryModels.QueryXml queryXml, Dorlavex.Master.Models.Widget widget, Dorlavex.ProcessedQueryResult.ResultModels.StandardResult.TableRequest tableRequest)
		{
			// A value is cached or reused only for summary charts, only while the feature flag is
			// on, and only when the query equals the persisted widget query, so edited queries
			// never read or overwrite the cache.
			var widgetValueCanBeCached = CanWidgetValueBeCached(queryXml) && WidgetContext.IsWidgetQueryMatchPersistedWidget(queryXml, widget);

			if (widgetValueCanBeCached && widget.DatabaseID.HasValue)
			{
				// The cache key is the current master user's ID plus the widget ID.
				var cachedWidgetValue = WidgetValueCacheContext.FindCachedValue(AppContext.Master.User.ID, widget.ID);

				if (cachedWidgetValue is object)
				{
					var byID = DatabaseRepository.GetByID(widget.DatabaseID.Value);

					// The database record is loaded only to get its name, which keys the metadata
					// cache that supplies the last-modified time.
					var databaseLastModified = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(byID.Name);

					if (databaseLastModified.LastModified.HasValue)
					{
						// The cached value is used only when it is strictly newer: modified at
						// 10:00 and cached at 10:05 returns the cache, but equal times or an
						// unknown modification time rerun the query.
						if (databaseLastModified.LastModified < cachedWidgetValue.Moment)
						{
							// return value from cache
							return QueryExecutionResult.Success(cachedWidgetValue.Payload, QueryEngine.Classic).ToMvcStringResult();
						}
					}
				}

			}

			var result = new WidgetQueryHandler(this, queryXml, widget, tableRequest).Result;

			if (widgetValueCanBeCached)
			{
				// The inner result is serialised with the standard settings, and this string is
				// what the cache path later returns as Payload.
				var json = Newtonsoft.Json.JsonConvert.SerializeObject(result.Result, StandardJsonSerializerSettings.Settings);

				WidgetValueCacheContext.SetCachedValue(AppContext.Master.User.ID, widget.ID, json);
			}

			return result.ToMvcResult();
		}

		/// <summary>
		/// Can a value of this widget be cached for a very quick response and then updated in the background?
		/// </summary>
		private bool CanWidgetValueBeCached(QueryXml widgetQuery)
		{
			return widgetQuery.IsSummaryChart() && FeatureFlagRepository.Feature_Dashboard_CacheSummaryWidgetValues;
		}

		/// <summary>
		/// A controller built with new is not set up by the MVC pipeline, so the route values,
		/// master, AppContext and sign-in flag are copied from this controller so that Nested runs
		/// as though it had been routed to Widget/Nested for the same request.
		/// </summary>
		private WidgetController CreateWidgetController(ILicenceSettingContext licenceSettingContext, IDefinedPeriodContext definedPeriodContext)
		{
			var controller = new WidgetController(licenceSettingContext, definedPeriodContext, GlobalIdentifierLookup);

			var context = new ControllerContext(ControllerContext.RequestContext, controller);

			context.RouteData.Values["controller"] = "Widget";
			context.RouteData.Values["action"] = "Nested";

			controller.ControllerContext = context;
			controller.master = master;
			controller.AppContext = AppContext;
			controller.IsUserSignedIn = IsUserSignedIn;

			return controller;
		}
	}
}
