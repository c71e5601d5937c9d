/*
 * Describes a join by its type and two participant delegates, which are invoked on demand rather
 * than held as values.
 */
using System;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    interface IJoin
    {
        JoinType JoinType { get; }

        Func<JoinParticipant> LeftParticipantProvider { get; }
        Func<JoinParticipant> RightParticipantProvider { get; }
    }
}
