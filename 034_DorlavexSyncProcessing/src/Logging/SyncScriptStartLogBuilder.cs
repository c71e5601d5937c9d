/*
 * Fluent builder for SyncScriptStartLog; each With method stores a value and returns the same
 * builder for chaining. Build gives a new GUID on every call, and any value left unset keeps its
 * default (0, or the trigger enum's default).
 */
using System;

namespace Dorlavex.Sync.Processing.Logging
{
    public class SyncScriptStartLogBuilder
    {
        private int _syncScriptID;
        private SyncScriptTrigger _trigger;

        /// <summary>
        /// Each call produces a distinct ID, even from the same builder.
        /// </summary>
        public SyncScriptStartLog Build()
        {
            return new SyncScriptStartLog
            {
                ID = Guid.NewGuid(),
                SyncScriptID = _syncScriptID,
                Trigger = _trigger
            };
        }

        public SyncScriptStartLogBuilder WithSyncScriptID(int syncScriptID)
        {
            _syncScriptID = syncScriptID;
            return this;
        }

        public SyncScriptStartLogBuilder WithTrigger(SyncScriptTrigger value)
        {
            _trigger = value;
            return this;
        }
    }
}
