/*
 * Defines the rename edit commands, one concrete class per element kind. Each carries an element's
 * global identifier and a typed new name. Every subclass implements Accept by calling the visitor
 * overload that matches its own type, so a visitor gets the exact command kind without casting.
 * The visitor returns either further edit commands or a failure.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Commands.Visitors;

namespace Dorlavex.Master.Databases.Edit.Commands
{
    /// <summary>
    /// Holds the fields shared by all rename commands. T is the strongly typed name, so a dimension
    /// rename can only carry a DimensionName.
    /// </summary>
    public abstract class RenameCommand<T> : IEditCommand
    {
        /// <summary>
        /// Left abstract so that each subclass passes `this` with its own static type. In the base
        /// class `this` has the base type and could not select a specific Visit overload.
        /// </summary>
        public abstract Result<IEnumerable<IEditCommand>> Accept<U>(
            IEditCommandVisitor<U> visitor, U context);

        protected RenameCommand(Guid globalId, T name)
        {
            GlobalId = globalId;
            Name = name;
        }

        public Guid GlobalId { get; }
        public T Name { get; }
    }

    public class RenameDimensionCommand : RenameCommand<DimensionName>
    {
        public RenameDimensionCommand(Guid globalId, DimensionName name)
            : base(globalId, name)
        {
        }

        public override Result<IEnumerable<IEditCommand>> Accept<U>(
            IEditCommandVisitor<U> visitor, U context)
        {
            // Overload resolution happens at compile time, and picks the Visit overload that takes
            // RenameDimensionCommand.
            return visitor.Visit(this, context);
        }
    }

    public class RenameStreamCommand : RenameCommand<StreamName>
    {
        public RenameStreamCommand(Guid globalId, StreamName name)
            : base(globalId, name)
        {
        }

        public override Result<IEnumerable<IEditCommand>> Accept<U>(
            IEditCommandVisitor<U> visitor, U context)
        {
            // The same dispatch as the dimension command, here selecting the Visit overload for
            // RenameStreamCommand.
            return visitor.Visit(this, context);
        }
    }

    public class RenamePropertyCommand : RenameCommand<PropertyName>
    {
        public RenamePropertyCommand(Guid globalId, PropertyName name)
            : base(globalId, name)
        {
        }

        public override Result<IEnumerable<IEditCommand>> Accept<U>(
            IEditCommandVisitor<U> visitor, U context)
        {
            return visitor.Visit(this, context);
        }
    }

    public class RenameMeasureCommand : RenameCommand<MeasureName>
    {
        public RenameMeasureCommand(Guid globalId, MeasureName name)
            : base(globalId, name)
        {
        }

        public override Result<IEnumerable<IEditCommand>> Accept<U>(
            IEditCommandVisitor<U> visitor, U context)
        {
            return visitor.Visit(this, context);
        }
    }
}
