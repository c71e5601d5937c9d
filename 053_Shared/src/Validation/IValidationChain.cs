using System.Collections.Generic;

namespace Shared.Validation
{
    public interface IValidationChain
    {
        List<Message> ValidateAndReturnMessages();

        /// <summary>
        /// Throws a NotValidException carrying every message when any validation fails.
        /// </summary>
        void ValidateAndThrow();
    }
}
