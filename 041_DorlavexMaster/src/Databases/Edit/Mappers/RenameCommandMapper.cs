/*
 * Builds a rename command from a DTO. It reads elementType and globalId, and only if both parse
 * does it read name and convert it into the typed name for that element kind. The result is the
 * matching rename command, and any lookup, parse or name-validation error comes back as a failed
 * Result.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Databases.Edit.Dto;

using static CSharpFunctionalExtensions.Result;
using Dorlavex.Master.Databases.Edit.Values;

namespace Dorlavex.Master.Databases.Edit.Mappers
{
    public static class RenameCommandMapper
    {
        public static Result<IEditCommand> Map(EditCommandDto commandDto)
        {
            // Parsing runs inside MapTry so that a bad value becomes a failure; for example, a
            // globalId of "abc" fails in Guid.Parse.
            var elementTypeResult = commandDto.GetString("elementType")
                .MapTry(ElementType.From);
            var globalIdResult = commandDto.GetString("globalId")
                .MapTry(Guid.Parse);

            // Both results are checked together, so a DTO with a bad elementType and a bad
            // globalId reports both errors in one message.
            var results = ResultErrors.From(elementTypeResult, globalIdResult);
            if (results.IsEmpty)
            {
                var type = elementTypeResult.Value;
                var globalId = globalIdResult.Value;

                // The name is read only after the type and id are valid, and a missing name key
                // fails through GetString. The conditional chain tests the four known element
                // types, and any other type gives a failure naming it.
                return commandDto.GetString("name")
                    .Bind(name => type == ElementType.Dimension ? ToDimensionCommand(name, globalId) :
                        type == ElementType.Stream ? ToStreamCommand(name, globalId) :
                        type == ElementType.Property ? ToPropertyCommand(name, globalId) :
                        type == ElementType.Measure ? ToMeasureCommand(name, globalId) :
                        Failure<IEditCommand>(
                            $"Cannot convert element type '{type}' to a command model.")
                    );
            }

            return Failure<IEditCommand>(
                results.InvalidStateMessage("Rename command"));
        }

        /// <summary>
        /// Each of the four helpers wraps the name factory in Try, so a rejected name becomes a
        /// failure. The cast to IEditCommand gives all four the same return type for the
        /// conditional chain.
        /// </summary>
        private static Result<IEditCommand> ToDimensionCommand(
            string name, Guid globalId)
        {
            return Try(() => DimensionName.From(name))
                .Map(dimensionName => (IEditCommand)new RenameDimensionCommand(globalId, dimensionName));
        }

        private static Result<IEditCommand> ToStreamCommand(
            string name, Guid globalId)
        {
            return Try(() => StreamName.From(name))
                .Map(streamName => (IEditCommand)new RenameStreamCommand(globalId, streamName));
        }

        private static Result<IEditCommand> ToPropertyCommand(
            string name, Guid globalId)
        {
            return Try(() => PropertyName.From(name))
                .Map(propertyName => (IEditCommand)new RenamePropertyCommand(globalId, propertyName));
        }

        private static Result<IEditCommand> ToMeasureCommand(
            string name, Guid globalId)
        {
            return Try(() => MeasureName.From(name))
                .Map(measureName => (IEditCommand)new RenameMeasureCommand(globalId, measureName));
        }
    }
}
