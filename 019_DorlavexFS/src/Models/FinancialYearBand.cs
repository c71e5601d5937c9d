/*
 * Model of a financial year band for a database, marked by its end date and identified by ID in
 * validation results.
 */
using Dorlavex.FS.Validation;
using System;

namespace Dorlavex.FS.Models
{
    public class FinancialYearBand : IIdentifiableInValidationResult
    {
        public int ID { get; set; }
        public int DatabaseID { get; set; }
        public DateTime EndAt { get; set; }

        public string GetIdentifier()
        {
            return $"{ID}";
        }
    }
}
