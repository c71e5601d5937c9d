/*
 * Builds the caption text for one matrix group code. Handle fetches the first property of each
 * matrix link field only when the caption mode can use it. It then picks this code's entry, and
 * GetMatrixText formats the code, the property or both according to the view's MatrixCaption.
 */
using JetBrains.Annotations;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Shared.CQS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.Finance
{
    public class GenerateMatrixGroupTextHandler : IQueryHandler<GenerateMatrixGroupTextQuery, string>
    {
        [NotNull] private readonly DatabaseMetadata _databaseMetadata;
        [NotNull] private readonly GetFirstPropertyHandler _getFirstPropertyHandler;

        public GenerateMatrixGroupTextHandler(DatabaseMetadata databaseMetadata, GetFirstPropertyHandler getFirstPropertyHandler)
        {
            _databaseMetadata = databaseMetadata;
            _getFirstPropertyHandler = getFirstPropertyHandler;
        }

        public string Handle(GenerateMatrixGroupTextQuery query)
        {
            // TryGetValue leaves firstProperty null when the code has no entry, so "FirstProperty"
            // yields null and "CodeAndFirstProperty" yields "A1/" for code "A1".
            GetMatrixFirstPropertiesByLinkField(query.QueryXml).TryGetValue(query.Code, out var firstProperty);

            return GetMatrixText(query.QueryXml.View.MatrixCaption, query.Code, firstProperty);
        }

        internal static string GetMatrixText(string matrixCaption, string code, string firstProperty)
        {
            switch (matrixCaption)
            {
                case "Code":
                    return code;
                case "CodeAndFirstProperty":
                    return code + "/" + firstProperty;
                case "FirstProperty":
                    return firstProperty;
                default:
                    // Any other value, including null, throws instead of falling back to the code.
                    throw new Exception(matrixCaption + " is not a valid Matrix Option");
            }
        }

        private IDictionary<string, string> GetMatrixFirstPropertiesByLinkField(QueryXml queryXml)
        {
            // When there are no matrix criteria, or captions show only the code, the property
            // query is skipped and an empty map is returned.
            if (queryXml.Matrix?.CriteriaList == null || queryXml.View.MatrixCaption == "Code")
            {
                return new Dictionary<string, string>();
            }

            // Takes the link of each criterion's first entity and removes duplicates, so every
            // link field is requested once.
            var linkFields = queryXml.Matrix.CriteriaList.Select(criteria => criteria.Entities.FirstOrDefault().Link)
                .Distinct();
            return _getFirstPropertyHandler.Handle(new GetFirstPropertyQuery
            {
                DatabaseMetadata = _databaseMetadata,
                Dimension = queryXml.Matrix.Dimension,
                LinkFields = linkFields
            });
        }
    }
}
