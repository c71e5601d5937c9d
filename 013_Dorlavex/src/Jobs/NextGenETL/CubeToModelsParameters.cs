/*
 * Base for cube-to-models request parameters; each subclass passes one of the verb constants
 * through the protected constructor, and Verb cannot change afterwards.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL
{
    [Obsolete]
    public class CubeToModelsParameters
    {
        public const string BUILD = "c2m-build";

        public const string CANCEL = "c2m-cancel";

        public const string RESTART = "c2m-restart";

        public const string UPDATE = "c2m-update";

        protected CubeToModelsParameters(string verb)
        {
            this.Verb = verb;
        }

        public string Verb { get; }
    }
}
