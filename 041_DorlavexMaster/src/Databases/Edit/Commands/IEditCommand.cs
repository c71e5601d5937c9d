using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Edit.Commands.Visitors;

namespace Dorlavex.Master.Databases.Edit.Commands
{
    /// <summary>
    /// Interface for a command that attempts to edit a database, including the corrections those edits require.
    /// </summary>
    public interface IEditCommand
    {
        /// <summary>
        /// Accepts an edit command visitor.
        /// </summary>
        /// <typeparam name="U">The type of the context object that the accepting visitor uses to record.</typeparam>
        /// <param name="visitor">The visitor that will be inspecting this command.</param>
        /// <param name="context">The context to be recorded to.</param>
        /// <returns>
        /// Returns any required follow-up commands required in order to make the database valid against the rules set
        /// out in the EditDatabaseController.
        /// </returns>
        Result<IEnumerable<IEditCommand>> Accept<U>(IEditCommandVisitor<U> visitor, U context);
    }
}
