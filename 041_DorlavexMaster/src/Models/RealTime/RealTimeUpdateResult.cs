/*
 * Collects one result per real-time record, in the order the calls are made, and counts the
 * failures. RecordSuccessful adds a success entry. RecordFailedAlreadyExists adds a failure with a
 * fixed ALREADY_EXISTS code and message and also increments FailedRecordCount.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Models.RealTime
{
    public class RealTimeUpdateResult
    {
        private List<RealTimeRecordUpdateResult> results = new List<RealTimeRecordUpdateResult>();
        public List<RealTimeRecordUpdateResult> Results => results;
        /// <summary>
        /// Within this class only RecordFailedAlreadyExists increments the count, but it can also
        /// be set from outside.
        /// </summary>
        public int FailedRecordCount { get; set; }

        public void RecordSuccessful()
        {
            results.Add(new RealTimeRecordUpdateResult(true));
        }

        public void RecordFailedAlreadyExists()
        {
            results.Add(new RealTimeRecordUpdateResult(success: false, errorCode: "ALREADY_EXISTS",
                errorMessage: "A record with this key already exists. Updates to existing records are not supported."));
            FailedRecordCount++;
        }

        /// <summary>
        /// Because this is a struct, a value read out of Results is a copy, and setting a property
        /// on it leaves the list's element unchanged.
        /// </summary>
        public struct RealTimeRecordUpdateResult
        {
            public RealTimeRecordUpdateResult(bool success, string errorCode = null,
                string errorMessage = null)
            {
                Success = success;
                ErrorCode = errorCode;
                ErrorMessage = errorMessage;
            }

            public bool Success { get; set; }
            public string ErrorCode { get; set; }
            public string ErrorMessage { get; set; }
        }
    }
}
