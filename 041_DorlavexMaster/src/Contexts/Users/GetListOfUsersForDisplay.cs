using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.Users
{

    /// <summary>
    /// This operation gets a list of users for display. This involves apply the somewhat complex business logic around what the responsibilities of
    /// different users are in Dorlavex. We, for example like to hide the super user from users that aren't admins as well as users of the partner
    /// licence since they effectively can launch reports as the customer. 
    /// </summary>
    public class GetListOfUsersForDisplay: IQueryHandler<GetListOfUsersForDisplayQuery, IEnumerable<User>>
    {
        /// <summary>
        /// Handle the list retrieval.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public IEnumerable<User> Handle(GetListOfUsersForDisplayQuery query)
        {
            var users = query.Users;
            // GetAllUsers skips both filters, so the caller has to decide who may set it.
            if (!query.GetAllUsers)
            {
                if (!query.AuthorisationUser.IsSuperUser())
                {
                    // Only super users can see the super user account, found by its trimmed,
                    // lower-cased username.
                    users = users.AsQueryable().Where(IsNotSuperUserLinq());
                }
                // Super users and privileged users both see partner-licensed users; everyone else
                // has them removed.
                if (!query.AuthorisationUser.IsSuperUser() && !query.AuthorisationUser.IsPrivilegedUser())
                {
                    users = users.AsQueryable().Where(IsNotPartnerUserLinq());
                }
            }

            return users;
        }

        internal static Expression<System.Func<User, bool>> IsNotPartnerUserLinq()
        {
            return (User u) => u.DorlavexLicence != "Partner";
        }

        internal static Expression<System.Func<User, bool>> IsNotSuperUserLinq()
        {
            // Trim and ToLower make the match ignore case and surrounding spaces; a null Username
            // would throw when this runs in memory.
            return (User u) => u.Username.Trim().ToLower() != "dorlavex";
        }

        internal static Expression<System.Func<User, bool>> IsNotSuperUserOrPartnerUserLinq()
        {
            return (User u) => u.Username.Trim().ToLower() != "dorlavex" && u.DorlavexLicence != "Partner";
        }
    }

    /// <summary>
    /// This class exists to support a set of user objects that may or may not be further filtered depending on certain options.
    /// </summary>
    public class GetListOfUsersForDisplayQuery: IQuery<IEnumerable<User>>
    {
        /// <summary>
        /// This property is to be set to indicate if all users should be returned, even ones that are supposed to be protected from
        /// being viewed for one reason or another. Note that the Authorisation user should consider having access to this option
        /// considering it's dangers.
        /// </summary>
        public bool GetAllUsers { get; set; }

        /// <summary>
        /// Details about the authorisation of the user that has asked for the list of users. Usually the owner of the logon token when making requests via 
        /// remote requests.
        /// </summary>
        public IAuthorisationRequestor AuthorisationUser { get; set; }

        /// <summary>
        /// The list of users to run the request against.
        /// </summary>
        public IEnumerable<User> Users { get; set; }
    }
}
