using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Exceptions;

namespace Shared.Validation
{
    /// <summary>
    /// Runs its validations in the order they were added and gathers their messages. A critical
    /// validation that fails ends the run, so later checks can rely on what it checked.
    /// </summary>
    public class ValidationChain : IValidationChain
    {
        internal ValidationChain(IList<Step> steps)
        {
            Steps = steps;
        }

        private IList<Step> Steps { get; }

        public List<Message> ValidateAndReturnMessages()
        {
            var messages = new List<Message>();
            foreach (var step in Steps)
            {
                var stepMessages = step.Validate()?.ToList() ?? new List<Message>();
                messages.AddRange(stepMessages);

                if (step.IsCritical && stepMessages.Any())
                {
                    break;
                }
            }

            return messages;
        }

        public void ValidateAndThrow()
        {
            var messages = ValidateAndReturnMessages();
            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }

        internal class Step
        {
            public Step(Func<IEnumerable<Message>> validate, bool isCritical)
            {
                Validate = validate;
                IsCritical = isCritical;
            }

            public Func<IEnumerable<Message>> Validate { get; }
            public bool IsCritical { get; }
        }
    }
}
