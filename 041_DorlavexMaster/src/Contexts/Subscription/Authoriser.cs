/*
 * Decides whether the current user may save a subscription, throwing NotAuthorisedException when
 * not. Subscription managers always pass, and favourite or dashboard administrators pass for
 * subscriptions to that kind of item. Anyone else must hold the matching subscribe right and be
 * the subscription's own user.
 */
using Dorlavex.Master.Entities;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Contexts.Subscription
{
    public class Authoriser : IAuthoriser
    {
        public Authoriser(IAuthorisationRequestor applicationUser)
        {
            ApplicationUser = applicationUser;
        }

        private IAuthorisationRequestor ApplicationUser { get; }

        public void Authorise(EFSubscribe userInput)
        {
            var isAuthorised = IsAuthorised(userInput);

            if (isAuthorised == false)
            {
                throw new NotAuthorisedException();
            }
        }

        private bool IsAuthorised(EFSubscribe userInput)
        {
            if (UserCanManageSubscriptions())
            {
                return true;
            }

            if (userInput.FavouriteID != null && UserCanAdministerFavourites())
            {
                return true;
            }

            if (userInput.DashboardID != null && UserCanAdministerDashboards())
            {
                return true;
            }

            // Example: user 5 holding Subscribe may save a favourite subscription whose UserID is
            // 5, but not one whose UserID is 6.
            var isOwner = userInput.UserID == ApplicationUser.ID;

            return UserCanSubscribe(userInput) && isOwner;
        }

        private bool UserCanAdministerFavourites()
        {
            return ApplicationUser.IsAuthorised("Administration_Favourites");
        }

        private bool UserCanAdministerDashboards()
        {
            return ApplicationUser.IsAuthorised("Administration_Dashboards");
        }

        private bool UserCanManageSubscriptions()
        {
            return ApplicationUser.IsAuthorised("ManageSubscriptions");
        }

        private bool UserCanSubscribe(EFSubscribe userInput)
        {
            // A set FavouriteID picks Subscribe even if DashboardID is also set; when FavouriteID
            // is null, SubscribeDashboard is needed.
            return ApplicationUser.IsAuthorised(userInput.FavouriteID != null ? "Subscribe" : "SubscribeDashboard");
        }
    }
}
