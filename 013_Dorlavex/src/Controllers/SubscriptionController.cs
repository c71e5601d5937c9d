/*
 * Serves two subscription actions: a grid listing the users who may be subscribed to one favourite
 * or dashboard, and an anonymous unsubscribe page reached by token. The grid fills a DataTable of
 * global user IDs and names, hides the ID column and renders each name as a subscribe icon whose
 * data attributes carry the user's current subscription ID and whether the favourite is an alert
 * or a finance query. Unsubscribe resolves the token to a subscription and builds a StandardView2
 * page naming the linked favourite or dashboard, with its address and the token.
 */
#region Using Statements
using Dorlavex.Extensions;
using Dorlavex.Hangfire;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.ViewModels;
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;
using Shared.Exceptions;
using System.Linq;
using Dorlavex.QueryModels;
using Dorlavex.Identity;
using Favourite = Dorlavex.Models.Master.Favourite;
#endregion

namespace Dorlavex.Controllers
{
	/// <summary>
	/// Subscription related actions for Favourite or Dashboard
	/// </summary>
	public class SubscriptionController : BaseController
	{
		public SubscriptionController(
			ISubscribeContext subscribeContext,
			ISubscription hangfireSubscription,
			ILicenceSettingContext licenceSettings,
			ISystemSettingRepository systemSettings,
			IFavouriteContext favourites,
			IDashboardContext dashboards,
			IGlobalIdentifierLookup globalIdentifierLookup)
		{
			Subscribes = subscribeContext;
			HangfireSubscription = hangfireSubscription;
			LicenceSettings = licenceSettings;
			SystemSettings = systemSettings;
			Favourites = favourites;
			Dashboards = dashboards;
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		private ISubscribeContext Subscribes { get; }
		private ISubscription HangfireSubscription { get; }
		private ILicenceSettingContext LicenceSettings { get; }
		private ISystemSettingRepository SystemSettings { get; }
		private IFavouriteContext Favourites { get; }
		private IDashboardContext Dashboards { get; }
		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

		/// <summary>
		/// Populate people can sent subscribe to a transaction
		/// </summary>
		[HttpPost]
		public JsonResult Grid(SubscriptionRequest request)
		{
			// Both columns are strings because the ID column holds global identifier strings, not
			// the numeric user IDs.
			var data = new DataTable();
			data.Columns.Add("ID", typeof(string));
			data.Columns.Add("Name", typeof(string));

			// Exactly one target is required: sending both IDs or neither throws, and this
			// exception is not caught here.
			if ((request.FavouriteID.HasValue && request.DashboardID.HasValue) ||
				(request.FavouriteID.HasValue == false && request.DashboardID.HasValue == false))
			{
				throw new Exception("You must provide exactly one of either Favourite ID or Dashboard ID");
			}

			Favourite favourite = null;
			Dashboard dashboard = null;

			if (request.FavouriteID.HasValue)
			{
				favourite = master.Favourites.Find(request.FavouriteID);

				// Administrators may list subscribers for any favourite; other callers must
				// themselves be authorised for it.
				if (!master.User.IsAdministrator && !favourite.IsAuthorised(master.User))
				{
					throw new Exception(Language.YouAreNotAuthorisedToViewThisFavourite);
				}
			}
			else
			{
				dashboard = master.Dashboards.Find(request.DashboardID);

				if (!master.User.IsAdministrator && !dashboard.IsAuthorised(master.User))
				{
					throw new Exception(Language.YouAreNotAuthorisedToViewThisDashboard);
				}
			}

			// Users are added in name order and only if they are authorised for the chosen
			// favourite or dashboard and have an email address; users flagged IsDorlavex are
			// listed only when the current user is also flagged IsDorlavex.
			foreach (var user in master.Users.OrderBy(u => u.Name))
			{
				if (favourite == null || favourite.IsAuthorised(user))
				{
					if (dashboard == null || dashboard.IsAuthorised(user))
					{
						if (!string.IsNullOrEmpty(user.Email))
						{
							if (user.IsDorlavex == false || master.User.IsDorlavex == true)
							{
								var dataRow = data.NewRow();
								dataRow["ID"] = GlobalIdentifierLookup.ToGlobalId<UserId>(user.ID);
								dataRow["Name"] = user.Name;
								data.Rows.Add(dataRow);
							}
						}
					}
				}
			}

			var table = new Dorlavex.Extensions.Table(data, false) { KeyField = "ID" };

			// The ID column stays in the table as KeyField and is read back by the Name formatter,
			// but it is not shown.
			table.Columns.Single(c => c.Name == "ID").IsVisible = false;

			table.Columns.Single(c => c.Name == "Name").Formatter = (row, name) =>
			{
				// Each row's global identifier string is turned back into a UserId to find the
				// user whose subscriptions are inspected.
				var user = master.Users.Find(Dorlavex.Identity.GlobalIdentifier.From((string)row["ID"]).ToId<UserId>(GlobalIdentifierLookup, Request.Path, true));

				bool isAlert = favourite != null && favourite.QueryXml.IsAlert();
				bool isReport = favourite != null && favourite.QueryXml.View.IsFinance();

				// Both IDs are compared, so the unused null one must also be null on the
				// subscription: with FavouriteID 5 and no DashboardID, only subscriptions for
				// favourite 5 without a dashboard match. More than one match makes SingleOrDefault
				// throw.
				var subscribe = user.Subscribes.SingleOrDefault(s =>
					s.FavouriteID == request.FavouriteID &&
					s.DashboardID == request.DashboardID
				);

				var isSubscribed = subscribe != null;
				var iconClasses = isSubscribed ? "subscribed" : "";
				// The value "0" marks a user with no subscription in the data-subscribe attribute.
				var subscribeId = isSubscribed ? subscribe.ID.ToString() : "0";

				// The booleans are lower-cased to "true" or "false" for the HTML data attributes.
				var isAlertStr = isAlert.ToString().ToLower();
				var isReportStr = isReport.ToString().ToLower();
				string favOrDashTitle = favourite != null ? favourite.Name : dashboard.Name;

				return $"<a><i class='ico-subscribe {iconClasses}' data-value='{row["ID"].ToString()}' data-subscribe='{subscribeId}' data-name='{HttpUtility.HtmlEncode(favOrDashTitle)}' data-is-alert='{isAlertStr}' data-is-financial-mode-query='{isReportStr}'></i> {HttpUtility.HtmlEncode(row["Name"].ToString())}</a>";
			};

			// Table.Process receives both the filled DataTable and the grid request, and its
			// output is returned as JSON.
			return Json(table.Process(data, request));
		}

		/// <summary>
		/// Grid request for either a Favourite or a Dashboard
		/// </summary>
		public class SubscriptionRequest : Dorlavex.Extensions.Table.Request
		{
			public int? FavouriteID { get; set; }
			public int? DashboardID { get; set; }
		}

		/// <summary>
		/// Unsubscribe user from the subscription
		/// </summary>
		/// <param name="token"></param>
		[AllowAnonymous]
		public ActionResult Unsubscribe(string token)
		{
			var standardViewModelFactory = new StandardViewModel2Factory(Url);

			Dorlavex.Master.Models.Subscribe subscribe = null;

			try
			{
				// Only NotValidException is turned into the failure page; any other exception from
				// the token lookup propagates.
				subscribe = Subscribes.GetSubscriptionModelUsingToken(token);
			}
			catch (NotValidException)
			{
				// Token not valid, so show unsubscribe page with error
				var viewModelFailed = standardViewModelFactory.CreateStandardViewModel2(AppContext, "subscriptions-unsubscribed-page", Language.UnsubscribeFailed);
				return View("StandardView2", viewModelFailed);
			}

			// Token is valid
			var viewModel = standardViewModelFactory.CreateStandardViewModel2(AppContext, "subscriptions-unsubscribed-page", Language.Unsubscribed);

			var entityName = string.Empty;
			var entityUrl = string.Empty;

			// When there is no FavouriteID the subscription is taken to be for a dashboard, and
			// DashboardID.Value throws if that is also null.
			if (subscribe.FavouriteID != null)
			{
				entityName = Favourites.GetByID(subscribe.FavouriteID.Value, true, true).Name;
				entityUrl = $"/Query/Favourite/{subscribe.FavouriteID.Value}";
			}
			else
			{
				entityName = Dashboards.GetByID(subscribe.DashboardID.Value, true, true).Name;
				entityUrl = $"/Dashboard/Index/{subscribe.DashboardID.Value}";
			}

			// The StandardView2 page reads these values to name the unsubscribed item, link to it
			// and carry the token.
			viewModel.KeyValues.Add("EntityName", entityName);
			viewModel.KeyValues.Add("EntityUrl", entityUrl);
			viewModel.KeyValues.Add("Token", token);

			return View("StandardView2", viewModel);
		}
	}
}
