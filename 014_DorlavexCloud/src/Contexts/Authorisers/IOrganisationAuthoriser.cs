namespace Dorlavex.Cloud.Contexts.Authorisers
{
    /// <summary>
    /// Each method returns normally when access is allowed and throws when it is not, so callers
    /// never receive a result to check.
    /// </summary>
    public interface IOrganisationAuthoriser
    {
        /// <summary>
        /// Authorises whether the current user can create a new Organisation.
        /// </summary>
        void AuthoriseCreate();

        /// <summary>
        /// Authorises whether the current user can delete an Organisation with the specified id.
        /// </summary>
        void AuthoriseDelete(int id);

        /// <summary>
        /// Authorises whether the current user can read the details of an Organisation with the specified id.
        /// </summary>
        void AuthoriseRead(int id);

        /// <summary>
        /// Authorises whether the current user can write to the Organisation with the specified id.
        /// </summary>
        void AuthoriseWrite(int id);

        /// <summary>
        /// Authorises whether the current user has sufficient privilege to enable or disable an Organisation.
        /// </summary>
        void AuthoriseWriteWithFullOptions(int id);
    }
}
