/*
 * Carries the ID of the sync source to process and an optional source log ID; neither changes
 * after construction.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Processing.Source
{
    public class ProcessSourceCommand
    {
        public ProcessSourceCommand(int sourceID, Maybe<int> sourceLogID)
        {
            SourceID = sourceID;
            SourceLogID = sourceLogID;
        }

        public int SourceID { get; }

        public Maybe<int> SourceLogID { get; }
    }
}
