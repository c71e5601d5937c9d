/*
 * Carries a requested order of element global identifiers and the kind of element being reordered.
 * It dispatches itself to the visitor's Visit overload for this command type.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Edit.Commands.Visitors;
using Dorlavex.Master.Databases.Edit.Values;

namespace Dorlavex.Master.Databases.Edit.Commands
{
    public class ReorderCommand : IEditCommand
    {
        public ReorderCommand(IEnumerable<Guid> ordering, ElementType elementType)
        {
            // The sequence is stored as passed. Any deferred query behind it runs only when
            // Ordering is enumerated, and runs again on each enumeration.
            Ordering = ordering;
            ElementType = elementType;
        }

        public IEnumerable<Guid> Ordering { get; }
        public ElementType ElementType { get; }

        public Result<IEnumerable<IEditCommand>> Accept<T>(IEditCommandVisitor<T> visitor, T context)
        {
            return visitor.Visit(this, context);
        }
    }
}
