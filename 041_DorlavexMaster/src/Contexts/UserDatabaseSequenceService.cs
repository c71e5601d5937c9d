/*
 * Keeps the per-user sequence numbers of database grants contiguous and hands out the next free
 * one.
 */
using System.Linq;
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts
{
    public class UserDatabaseSequenceService : IUserDatabaseSequenceService
    {
        private IUserContext UserContext { get; }
        private IMasterEntities MasterEntities { get; }

        public UserDatabaseSequenceService(IUserContext userContext, IMasterEntities masterEntities)
        {
            UserContext = userContext;
            MasterEntities = masterEntities;
        }

        public void CompactSequencesForUser(int userID)
        {
            var userDatabasesOrderedBySequence = UserContext.
                GetEntityByID(userID)
                .UserDatabases
                .OrderBy(ud => ud.Sequence)
                .ToList();

            foreach (var ud in userDatabasesOrderedBySequence)
            {
                // Positions become 1 to n in sorted order, so sequences 1, 3 and 7 become 1, 2 and
                // 3.
                ud.Sequence = (userDatabasesOrderedBySequence.IndexOf(ud) + 1);
            }

            MasterEntities.SaveChanges();
        }
        public int GetNextSequenceForUser(int userID)
        {
            // When the user has no rows, Max yields null, so the first sequence given out is 1.
            return (MasterEntities.EFUserDatabases.Where(ud => ud.UserID == userID).Select(ud => ud.Sequence).Max() ?? 0) + 1;
        }
    }
}
