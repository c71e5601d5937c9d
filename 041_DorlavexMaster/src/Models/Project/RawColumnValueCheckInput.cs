namespace Dorlavex.Master.Models.Project
{
    public class RawColumnValueCheckInput
    {
        // Parse the format i.e "noNullValue" or "isEqualTo 20" or "X is greater than or equal to Y and less than Z"
        public string expressionOperator { get; set; }

        // Could be a column name or a column.
        public string leftHandSideColumnName { get; set; }

        // The starting string to compare with (also a column or valid value).
        public string rightHandSideValuesOne { get; set; }

        // Optional string (A number to compare to).
        public string rightHandSideValuesTwo { get; set; }
    }
}
