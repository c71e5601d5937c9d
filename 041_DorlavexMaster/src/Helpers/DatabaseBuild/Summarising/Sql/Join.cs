/*
 * Renders one SQL join clause from a join type and two participant providers.
 */
using System;
using System.Text;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class Join : IJoin
    {
        /// <summary>
        /// The providers are only called in ToString, so participant names and columns are read
        /// when the SQL is rendered, not when the join is built.
        /// </summary>
        public Join(JoinType joinType,
            Func<JoinParticipant> leftParticipantProvider,
            Func<JoinParticipant> rightParticipantProvider)
        {
            JoinType = joinType;
            LeftParticipantProvider = leftParticipantProvider;
            RightParticipantProvider = rightParticipantProvider;
        }

        public JoinType JoinType { get; }

        public Func<JoinParticipant> LeftParticipantProvider { get; }

        public Func<JoinParticipant> RightParticipantProvider { get; }

        public override string ToString()
        {
            string Convert(JoinType joinType)
            {
                switch (joinType)
                {
                    case JoinType.Inner:
                        return "inner join";
                    case JoinType.LeftOuter:
                        return "left outer join";
                    // Join types other than inner or left outer throw NotSupportedException at
                    // render time.
                    default:
                        throw new NotSupportedException("Unsupported join type.");
                }
            }

            var left = LeftParticipantProvider();
            var right = RightParticipantProvider();

            // Only the right participant follows the join keyword, so the left must already be in
            // the from clause; output ends with a newline.
            return new StringBuilder()
                .AppendLine($"{Convert(JoinType)} {right.Name}")
                .AppendLine($"on {left.Name}.{left.Column} = {right.Name}.{right.Column}")
                .ToString();
        }
    }
}
