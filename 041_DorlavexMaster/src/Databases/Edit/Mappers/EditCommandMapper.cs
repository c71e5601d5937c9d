/*
 * Turns an edit command DTO into a command by reading its "command" string and passing it to the
 * rename or reorder mapper; a failed read passes through Bind unchanged, and any other value
 * yields a failure.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Databases.Edit.Dto;

namespace Dorlavex.Master.Databases.Edit.Mappers;

public static class EditCommandMapper
{
    public static Result<IEditCommand> Map(EditCommandDto commandDto)
    {
        return commandDto.GetString("command")
            .Bind(command =>
                command switch
                {
                    "rename" => RenameCommandMapper.Map(commandDto),
                    "reorder" => ReorderCommandMapper.Map(commandDto),
                    _ => Result.Failure<IEditCommand>($"Cannot convert unknown command '{command}'.")
                });
    }
}
