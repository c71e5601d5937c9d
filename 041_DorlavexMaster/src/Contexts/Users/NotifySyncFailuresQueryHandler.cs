/*
 * Lists users who opted into sync-failure notifications and also hold the Administration_Sync
 * permission. The NotifySyncFailures filter runs in the query and ToList loads the matches,
 * because the permission check maps each user in memory.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.Users{
  public class NotifySyncFailuresQueryHandler: IQuery<IEnumerable<EFUser>>{
    public NotifySyncFailuresQueryHandler(DbSet<EFUser> userEntities, IEFUserToAuthorisationRequestorMapper efUserToAuthorisationRequestorMapper)
    {
      this.UserEntities = userEntities;
      this.EfUserToAuthorisationRequestorMapper = efUserToAuthorisationRequestorMapper;
    }

    private DbSet<EFUser> UserEntities { get; }
    private IEFUserToAuthorisationRequestorMapper EfUserToAuthorisationRequestorMapper { get; }

    /// <summary>
    /// The permission filter is deferred, so the mapper runs again each time the result is
    /// enumerated.
    /// </summary>
    public IEnumerable<EFUser> Handle()
    {
      // basic query for users who want notifications of failed syncs
      var users = this.UserEntities.Where(user => user.NotifySyncFailures).ToList();
      
      // return the users that are allowed to administer sync
      return users.Where(user => this.EfUserToAuthorisationRequestorMapper.Map(user).IsAuthorised("Administration_Sync"));
    }
  }
}
