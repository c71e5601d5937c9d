using System.Collections.Generic;

namespace Shared.Validation
{
    /// <summary>
    /// One check in a validation chain. No messages means it passed.
    /// </summary>
    public interface IValidation
    {
        IEnumerable<Message> ValidateAndReturnMessages();
    }
}
