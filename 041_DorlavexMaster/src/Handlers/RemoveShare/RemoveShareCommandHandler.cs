using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.Master.Handlers.RemoveShare
{
	/// <summary>
	/// Removes only the command's user's (by default the current user's) link, subscription, default
	/// view setting and bookmarks for a shared favourite; it does not save.
	/// </summary>
	public class RemoveShareCommandHandler : ICommandHandler<RemoveShareCommand>
	{
		private DbSet<EFSubscribe> DbSubscribes { get; }
		private DbSet<UserFavourite> DbUserFavourites { get; }
		private IBookmarkContext BookmarkContext { get; }
		private DbSet<EFSetting> DbSettings { get; }
		private IAuthorisationRequestor User { get; }

		internal RemoveShareCommandHandler(
			IMasterEntities masterEntities,
			IBookmarkContext bookmarkContext,
			IAuthorisationRequestor user)
		{
			if (masterEntities == null)
			{
				throw new ArgumentNullException(nameof(masterEntities));
			}

			DbSubscribes = masterEntities.EFSubscribes;
			DbUserFavourites = masterEntities.UserFavourites;
			DbSettings = masterEntities.EFSettings;
			User = user ?? throw new ArgumentNullException(nameof(user));
			BookmarkContext = bookmarkContext ?? throw new ArgumentNullException(nameof(bookmarkContext)); ;
		}

		public void Handle(RemoveShareCommand command)
		{
			var userID = command.UserID ?? User.ID;
			var usrFavQuery = from usrFav in DbUserFavourites
							  where usrFav.FavouriteID == command.FavouriteID && usrFav.UserID == userID
							  select usrFav;

			DbUserFavourites.RemoveRange(usrFavQuery);

			var subQuery = from sub in DbSubscribes
						   where sub.FavouriteID == command.FavouriteID && sub.UserID == userID
						   select sub;

			DbSubscribes.RemoveRange(subQuery);

			RemoveDefaultViewSettingsThatReferenceFavourite(command);

			// Bookmark cleanup is limited to that user.
			BookmarkContext.CleanupBookmarksForEntityAndUsers("Favourite", command.FavouriteID.ToString(), new List<int> { userID });
		}

		private void RemoveDefaultViewSettingsThatReferenceFavourite(RemoveShareCommand command)
		{
			// Default-view settings are matched by name and the favourite ID as text, for that user
			// only.
			var userID = command.UserID ?? User.ID;
			IQueryable<EFSetting> settingsQuery = from setting in DbSettings
												  where setting.Name == "UserDefaultView" && setting.Value == command.FavouriteID.ToString() && setting.UserID == userID
												  select setting;

			DbSettings.RemoveRange(settingsQuery);
		}
	}
}
