using System;
using System.Linq;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Master.QueryUpdating
{
    // Updates the structure of query xml to newest version. like adding a new node to xml
    public class StructuralQueryUpdater : IQueryUpdater
    {
        /// <summary>
        /// Brings query XML to the current structure without consulting the database.
        /// </summary>
        public void UpdateQuery(QueryXml query, int databaseID)
        {
            new UpToDateMatrixCaptionOption(query)
                .TryApply();
        }

        // changes name of matrix caption option from "Name" to "FirstProperty" and changes "CodeName" to "CodeAndFirstProperty"
        private class UpToDateMatrixCaptionOption
        {
            private QueryXml queryXml;

            public UpToDateMatrixCaptionOption(QueryXml queryXml)
            {
                this.queryXml = queryXml;
            }

            public void TryApply()
            {
                // Matching ignores case; a null caption matches no case and is left alone.
                switch (queryXml.View.MatrixCaption?.ToUpper())
                {
                    case "NAME":
                        UpdateTo("FirstProperty");
                        break;
                    case "CODENAME":
                        UpdateTo("CodeAndFirstProperty");
                        break;
                }
            }

            private void UpdateTo(string option)
            {
                queryXml.View.MatrixCaption = option;
            }
        }
    }
}
