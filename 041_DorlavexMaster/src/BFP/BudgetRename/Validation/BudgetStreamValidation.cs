/*
 * Reports a project stream that has no BFP metadata as not being a budget stream, with one message
 * keyed to Stream; a stream that has metadata produces no message.
 */
using System.Collections.Generic;
using Shared.Validation;
using Stream = Dorlavex.Master.Models.Project.Stream;

#nullable enable

namespace Dorlavex.Master.BFP.BudgetRename.Validation
{
    internal class BudgetStreamValidation : IValidation
    {
        #region Constructor(s)
        public BudgetStreamValidation(Stream stream)
        {
            Stream = stream;
        }
        #endregion
        
        #region Public AND Private properties
        private Stream Stream { get; set; }
        #endregion
        
        public IEnumerable<Message> ValidateAndReturnMessages()
        {
            // Iterator method: the check runs only when the result is enumerated, and a null
            // Stream throws at that point.
            if (Stream.BfpMetadata == null)
                yield return
                    new Message(nameof(Stream), "STREAM_IS_NOT_A_BUDGET_STREAM");
        }
    }
}
