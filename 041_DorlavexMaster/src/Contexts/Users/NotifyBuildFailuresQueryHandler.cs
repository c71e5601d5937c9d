using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.Users{
  public class NotifyBuildFailuresQueryHandler: IQuery<IEnumerable<EFUser>>{
    /// <summary>
    /// Both dependencies are supplied by the container; the handler keeps them without any checks.
    /// </summary>
    public NotifyBuildFailuresQueryHandler(// params can be whatever we need to handle the query, dependency injection resolves these and we get to use them
      DbSet<EFUser> userEntities, IEFUserToAuthorisationRequestorMapper efUserToAuthorisationRequestorMapper)
    {
      this.UserEntities = userEntities;
      this.EFUserToAuthorisationRequestorMapper = efUserToAuthorisationRequestorMapper;
    }
    
    private DbSet<EFUser> UserEntities { get; } // gathered from params above and held for use
    private IEFUserToAuthorisationRequestorMapper EFUserToAuthorisationRequestorMapper { get; }
    
    /// <summary>
    /// ToList pulls the opted-in users into memory, because the mapper cannot be translated to SQL.
    /// </summary>
    public IEnumerable<EFUser> Handle(){
      // basic query for users who want notifications of failed builds
      var users = this.UserEntities.Where(user => user.NotifyBuildFailures).ToList();
      
      // return the users that are allowed to administer databases
      return users.Where(user => this.EFUserToAuthorisationRequestorMapper.Map(user).IsAuthorised("Administration_Databases"));
    }
  }
}
