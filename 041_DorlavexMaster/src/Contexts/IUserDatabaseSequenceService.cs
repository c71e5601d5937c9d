/*
 * Issues the next sequence number for a user and compacts that user's sequences.
 */
namespace Dorlavex.Master.Contexts
{
    public interface IUserDatabaseSequenceService
    {
        int GetNextSequenceForUser(int userID);
        void CompactSequencesForUser(int userID);
    }
}
