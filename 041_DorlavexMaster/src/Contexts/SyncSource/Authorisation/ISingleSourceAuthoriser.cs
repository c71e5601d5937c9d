using System.Collections.Generic;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.SyncSource.Authorisation
{
	/// <summary>
	/// Per-source permission checks; each returns nothing, so a denial has to be signalled by
	/// throwing.
	/// </summary>
	public interface ISingleSourceAuthoriser
	{
		void AuthoriseAnyActionWithItems(EFSource source);
		void AuthoriseAnyActionWithItems(int sourceID);
		void AuthoriseAnyActionForItem(int itemID);
		void AuthoriseWriteActionWithViews();
		void AuthoriseWriteActionWithUserSource(int sourceID);
		void AuthoriseUserSourceCreation();
		void AuthoriseInternalManagedSourceCreation();
		void AuthoriseReadActionWithViews();
		void AuthoriseWriteToStandardSource(int sourceID);
		void AuthoriseCreate();
		void AuthoriseDelete(int sourceId);
		void AuthoriseDelete(EFSource source);
		void AuthoriseRead(EFSource source);
		void AuthoriseRead(int sourceID);
		void AuthoriseReadData(EFSource source);
		void AuthoriseReadData(int sourceID);
		void AuthoriseSetOwners(int sourceId, IEnumerable<int> newOwnerIDs);
		void AuthoriseSetOwners(EFSource source, IEnumerable<int> newOwnerIDs);
		/// <summary>
		/// Takes the new IsLocked value so a lock change can be authorised on its own terms.
		/// </summary>
		void AuthoriseUpdate(EFSource source, bool newIsLockedValue);
		void AuthoriseUpdate(int sourceID, bool newIsLockedValue);
		/// <summary>
		/// This method will ensure that the user has allProjectAdminister or write:source permission on the source that it relates to.
		/// This means that normal users will be allowed to edit subresource for sources that they own.
		/// </summary>
		void AuthoriseUpdateSubResources(int sourceID);
		/// <summary>
		/// Checks permission to change column mappings.
		/// </summary>
		void AuthoriseUpdateColumnMappings();
	}
}
