/*
 * Database build request origins, with display text held in Description attributes. Member names
 * mix upper snake case and Pascal case.
 */
using System.ComponentModel;

namespace Dorlavex.Master.Constants
{
    public enum DatabaseBuildRequestType
    {
        /// <summary>
        /// ON_DEMAND is 0 and the values count up in declaration order, so inserting a member
        /// shifts the numbers of all later ones.
        /// </summary>
        [Description("On demand")]
        ON_DEMAND,

        [Description("Scheduled by time")]
        SCHEDULED_BY_TIME,

        [Description("Scheduled by rebates")]
        SCHEDULED_BY_REBATES,

        [Description("Scheduled by sync")]
        SCHEDULED_BY_SYNC,

        [Description("Manual")]
        Manual,

        [Description("Statements only")]
        StatementsOnly,
    }
}
