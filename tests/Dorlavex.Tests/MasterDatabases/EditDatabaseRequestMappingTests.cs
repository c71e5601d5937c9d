/*
 * Tests how an EditDatabaseRequestDto, deserialized from JSON text with Newtonsoft, becomes a
 * result through ToModel(databaseId). Request wraps the given command objects in a body whose
 * projectVersion is 3. A success carries the database id, the project version and typed commands
 * in request order. A failure carries error text, which the tests match by prefix and fragment.
 */
using System;
using System.Linq;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Databases.Edit.Dto;
using Dorlavex.Master.Databases.Edit.Values;
using Newtonsoft.Json;
using Xunit;

namespace Dorlavex.Tests.MasterDatabases
{
    /// <summary>
    /// The edit-database request as EditDatabaseController receives it (JSON body) mapped to commands:
    /// rename and reorder commands, and the failures that stop a request before any edit runs.
    /// </summary>
    public class EditDatabaseRequestMappingTests
    {
        /// <summary>
        /// Fixed GUIDs let the ids and the ordering be compared by value after passing through JSON
        /// text.
        /// </summary>
        private static readonly Guid First = Guid.Parse("11111111-1111-1111-1111-111111111111");
        private static readonly Guid Second = Guid.Parse("22222222-2222-2222-2222-222222222222");

        /// <summary>
        /// The doubled braces are literal braces in the interpolated string. commandsJson is
        /// spliced in as the array's contents, so callers may pass several objects separated by
        /// commas.
        /// </summary>
        private static EditDatabaseRequestDto Request(string commandsJson) =>
            JsonConvert.DeserializeObject<EditDatabaseRequestDto>($"{{\"projectVersion\": 3, \"commands\": [{commandsJson}]}}");

        [Fact]
        public void RenameAndReorderCommandsAreMappedInOrder()
        {
            var result = Request(
                $"{{\"command\": \"rename\", \"elementType\": \"dimension\", \"globalId\": \"{First}\", \"name\": \"Customer\"}}," +
                $"{{\"command\": \"reorder\", \"elementType\": \"measure\", \"ordering\": [\"{Second}\", \"{First}\"]}}")
                .ToModel(7);

            // On failure the error text becomes the assertion message, so a broken mapping shows
            // its reason.
            Assert.True(result.IsSuccess, result.IsFailure ? result.Error : null);
            Assert.Equal(7, result.Value.DatabaseId.Value);
            Assert.Equal(3, (int)result.Value.ProjectVersion);

            var commands = result.Value.Commands.ToList();
            var rename = Assert.IsType<RenameDimensionCommand>(commands[0]);
            Assert.Equal(First, rename.GlobalId);
            Assert.Equal(DimensionName.From("Customer"), rename.Name);

            var reorder = Assert.IsType<ReorderCommand>(commands[1]);
            Assert.Equal(ElementType.Measure, reorder.ElementType);
            // Ordering keeps the request's order, Second before First, rather than sorting.
            Assert.Equal(new[] { Second, First }, reorder.Ordering);
        }

        [Theory]
        [InlineData("stream", typeof(RenameStreamCommand))]
        [InlineData("property", typeof(RenamePropertyCommand))]
        [InlineData("measure", typeof(RenameMeasureCommand))]
        public void RenameGivesTheCommandOfItsElementType(string elementType, Type commandType)
        {
            var result = Request($"{{\"command\": \"rename\", \"elementType\": \"{elementType}\", \"globalId\": \"{First}\", \"name\": \"Sales\"}}")
                .ToModel(1);

            Assert.True(result.IsSuccess, result.IsFailure ? result.Error : null);
            Assert.IsType(commandType, result.Value.Commands.Single());
        }

        /// <summary>
        /// Each row breaks one rule: an unknown command, a missing command, an unknown element
        /// type, an unparseable globalId, a missing name, an unparseable ordering entry or a
        /// missing ordering. The second value is a fragment expected in the error.
        /// </summary>
        [Theory]
        [InlineData("{\"command\": \"delete\"}", "unknown command 'delete'")]
        [InlineData("{\"elementType\": \"stream\"}", "'command'")]
        [InlineData("{\"command\": \"rename\", \"elementType\": \"cube\", \"globalId\": \"11111111-1111-1111-1111-111111111111\", \"name\": \"x\"}", "element type 'cube'")]
        [InlineData("{\"command\": \"rename\", \"elementType\": \"stream\", \"globalId\": \"not-a-guid\", \"name\": \"x\"}", "Rename command was invalid")]
        [InlineData("{\"command\": \"rename\", \"elementType\": \"stream\", \"globalId\": \"11111111-1111-1111-1111-111111111111\"}", "'name'")]
        [InlineData("{\"command\": \"reorder\", \"elementType\": \"stream\", \"ordering\": [\"not-a-guid\"]}", "Reorder command was invalid")]
        [InlineData("{\"command\": \"reorder\", \"elementType\": \"stream\"}", "'ordering'")]
        public void AnInvalidCommandFailsTheWholeRequest(string commandJson, string expectedInError)
        {
            // A valid rename comes first. So a single bad command must fail the whole request, and
            // no partial list of commands is returned.
            var result = Request($"{{\"command\": \"rename\", \"elementType\": \"stream\", \"globalId\": \"{First}\", \"name\": \"Sales\"}}, {commandJson}")
                .ToModel(1);

            Assert.True(result.IsFailure);
            Assert.StartsWith("Edit database request was invalid", result.Error);
            Assert.Contains(expectedInError, result.Error);
        }

        [Fact]
        public void ANonPositiveDatabaseIdFailsTheRequest()
        {
            // A database id of 0 fails even with a valid command, so the id check rejects zero as
            // well as negatives.
            var result = Request($"{{\"command\": \"reorder\", \"elementType\": \"stream\", \"ordering\": [\"{First}\"]}}").ToModel(0);

            Assert.True(result.IsFailure);
            Assert.Contains("Database ID must be greater than zero", result.Error);
        }
    }
}
