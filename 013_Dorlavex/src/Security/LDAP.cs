/*
 * Extends the shared LDAP class with lookups that compare directory users against the users stored
 * in master. The connection string, credentials and group come either from master settings or from
 * direct arguments. GetLDAPUsersNotInMaster builds and caches the missing users, and
 * GetLDAPUsernamesNotInMaster projects that list to usernames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master;
using MasterModels = Dorlavex.Models.Master;

namespace Dorlavex.Security
{
  public class LDAP : Shared.Security.LDAP
  {
    public LDAP(MasterModels.DorlavexMaster _master)
      : base(_master["LDAPConnectionString"], _master["LDAPUsername"], _master["LDAPPassword"], _master["LDAPGroup"]) { }

    public LDAP(string _connectionString, string _username, string _password, string _group)
      : base(_connectionString, _username, _password, _group) { }

    public List<string> GetLDAPUsernamesNotInMaster(MasterContext master)
    {
      return GetLDAPUsersNotInMaster(master).Select((u) => u.Username).ToList();
    }

    /// <summary>
    /// Filled on the first call and reused afterwards, so later calls on the same instance ignore
    /// their master argument and any change to either user list.
    /// </summary>
    private List<MasterModels.User>? NonExistantUsers;

    public List<MasterModels.User> GetLDAPUsersNotInMaster(MasterContext master)
    {
      try
      {
        if (NonExistantUsers == null)
        {
          //get a list of all Dorlavex users (with and without auth)
          var masterUsers = master.Users.WithoutAuth_GetAllForDisplay(true);
          // Trimming both sides makes "abc " in master match "abc" in the directory; the default
          // HashSet comparer keeps the match case-sensitive.
          var trimmedUsernames = new HashSet<string>(masterUsers.Select(u => u.Username.Trim()));

          NonExistantUsers = base.GetUsers().Where(u => !trimmedUsernames.Contains(u.Username.Trim())).Select(u => new MasterModels.User
          {
            Username = u.Username,
            Name = u.Name,
            Phone = u.Phone,
            Mobile = u.Mobile,
            Email = u.Email
          }).ToList();
        }

        return NonExistantUsers;
      }
      catch (Exception e)
      {
        LogException(e);
        throw new Exception(e.Message);
      }
    }

    public List<string> GetUsernames()
    {
      return GetUsers().Select((u) => u.Username).ToList();
    }
  }
}
