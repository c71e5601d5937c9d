using Dorlavex.Identity;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Authorisers;

/// <summary>
/// Authorisation service for Favourites.
/// </summary>
internal interface IFavouriteAuthoriser
{
    /// <summary>
    /// Authorises the administrative removal of external id.
    /// </summary>
    void AuthoriseAdministrativeRemoveExternalID();

    /// <summary>
    /// Authorises using the create endpoint.
    /// </summary>
    void AuthoriseCreate();

    /// <summary>
    /// Authorises using the delete endpoint.
    /// </summary>
    /// <param name="entity">Entity.</param>
    void AuthoriseDelete(Favourite entity);

    /// <summary>
    /// Authorises using the read endpoint.
    /// </summary>
    /// <param name="folderID">Folder ID.</param>
    /// <param name="ownerID">Owner ID.</param>
    void AuthoriseRead(int folderID, UserId ownerID);

    /// <summary>
    /// Authorises setting the external ID.
    /// </summary>
    /// <param name="model">Model.</param>
    /// <param name="existingModel">Existing model.</param>
    void AuthoriseSetExternalID(Models.Favourite model, Favourite existingModel);

    /// <summary>
    /// Authorises setting the owner.
    /// </summary>
    /// <param name="model">Model.</param>
    void AuthoriseSetOwner(Models.Favourite model);

    /// <summary>
    /// Authorises sharing with folders.
    /// </summary>
    void AuthoriseShareWithFolders();

    /// <summary>
    /// Authorises sharing with users.
    /// </summary>
    void AuthoriseShareWithUsers();

    /// <summary>
    /// Authorises using the update endpoint.
    /// </summary>
    /// <param name="entity">Entity.</param>
    void AuthoriseUpdate(Favourite entity);

    /// <summary>
    /// Authorises updating sharing.
    /// </summary>
    /// <param name="entity">Entity.</param>
    void AuthoriseUpdateSharing(Favourite entity);
}
