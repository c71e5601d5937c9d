/*
 * Works out comment coordinates for report queries. GetQueryHashes hashes the coordinates of a
 * financial statement. GetCellCommentDtos normalises the query, each row's selections and each
 * comment's stored coordinate, then pairs each comment with every row whose normalised criteria
 * match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorlavex.FS.Models;
using Dorlavex.Master.Models.CellComments;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

using Selection = Dorlavex.Master.Models.CellComments.Selection;
using Criteria = Dorlavex.QueryModels.QueryXml.Criteria;

namespace Dorlavex.Master.CellComments
{
    public static class Querying
    {
        public static IEnumerable<byte[]> GetQueryHashes(
            IDatabaseUtility databaseUtility,
            Dorlavex.Query.IDefinedPeriod definedPeriod,
            DateTime userNow,
            IEnumerable<BudgetMapping> budgetMappings,
            QueryXml queryXml,
            NormalizedRestriction restrictionXml,
            StatementWithDetails? statement
        )
        {
            // "FinancePAndL" is the only supported mode. Any other mode, including null, throws
            // NotImplementedException.
            var queryResultCriteria = queryXml.View.Mode switch
            {
                // Each of these statements should be read only
                "FinancePAndL" => FinancialStatements.GetProfitAndLossCoordinates(
                    databaseUtility, definedPeriod, userNow, budgetMappings, queryXml, restrictionXml, statement
                ),
                _ =>
                    throw new NotImplementedException(queryXml.View.Mode ?? "")
            };

            return Hashing.GetHashes(queryResultCriteria);
        }

        public static IEnumerable<CellCommentDto> GetCellCommentDtos(
            IDatabaseUtility databaseUtility,
            QueryXml queryXml,
            NormalizedRestriction restrictionXml,
            IEnumerable<IList<Selection>> rowSelections,
            ICollection<CellComment> cellComments
        )
        {
            // Returning early here skips all the normalisation work when there are no comments.
            if (!cellComments.Any())
                return Enumerable.Empty<CellCommentDto>();

            var normalisedQueryCriterion = Normalise
                .GetNormalisedCriterion(databaseUtility, queryXml, restrictionXml)
                .ToArray();

            // ToArray normalises each candidate row once, not again for every comment. The
            // query-level criteria are passed in so each row is normalised against them.
            var candidates = GetAllSelections(queryXml, rowSelections)
                .Select((IList<Selection> s) => (s, Normalise.GetNormalisedCriterion(databaseUtility, queryXml, normalisedQueryCriterion, s)))
                .ToArray();

            return cellComments.SelectMany(c =>
            {
                var commentCriterion = Normalise
                    .GetNormalisedCriterion(databaseUtility, c.QueryXml, new NormalizedRestriction(c.RestrictionXml), c.Coordinate.Selections)
                    .ToArray();

                // Criteria must match in the same order and length. A comment can produce several
                // DTOs, one for each matching row, and each DTO takes its Column from the comment.
                // The result is lazy, so comment criteria are normalised again each time it is
                // enumerated.
                return candidates.Where(candidate => commentCriterion.SequenceEqual(candidate.Item2, new Normalise.EqualityComparer()))
                    .Select(match => new CellCommentDto
                    {
                        ID = c.ID,
                        Text = c.Text,
                        Value = c.Value,
                        Selections = match.s,
                        Column = c.Coordinate.Column,
                        UserID = c.UserID,
                        Created = c.Created,
                        Modified = c.Modified
                    });
            });
        }

        private static IEnumerable<IList<Selection>> GetAllSelections(QueryXml queryXml, IEnumerable<IList<Selection>> rowSelections)
        {
            // Without a matrix the rows are used unchanged.
            if (!queryXml.HasMatrix())
            {
                return rowSelections;
            }

            // Each matrix criterion must hold exactly one entity, otherwise Single throws. Its
            // link becomes a "Code" selection on the matrix dimension and is put in front of every
            // row's selections.
            var matrixSelections = queryXml
                .Matrix.CriteriaList.Select((Criteria e) => new Selection(
                    queryXml.Matrix.Dimension,
                    "Code",
                    e.Entities.Single().Link
                ))
                .SelectMany(
                    e => rowSelections.Select((IList<Selection> s) =>
                        new[] { e }.Concat(s).ToArray()
                    )
                );

            // For example, 2 matrix criteria and 3 rows give 6 combined lists. HideTotal returns
            // only those 6; otherwise the 3 plain rows come first, for 9 in total.
            return queryXml.View.HideTotal
                ? matrixSelections
                : rowSelections.Concat(matrixSelections);
        }
    }
}
