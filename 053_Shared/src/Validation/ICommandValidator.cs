using System.Collections.Generic;

namespace Shared.Validation
{
    /// <summary>
    /// Checks a command before it is handled. An empty list means the command is valid.
    /// </summary>
    public interface ICommandValidator<TCommand>
    {
        List<Message> ValidateAndReturnMessages(TCommand command);
    }
}
