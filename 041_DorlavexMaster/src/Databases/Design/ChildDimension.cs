/*
 * Represents a dimension that is not a parent, exposing its parent id and an optional correlation
 * id over the wrapped Dimension.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models.Project;
using System;

namespace Dorlavex.Master.Databases.Design
{
    public class ChildDimension : AbstractDimension
    {
        public ChildDimension(Dimension dimension) : base(dimension)
        {
            if (dimension.IsParent)
            {
                throw new ArgumentException("dimension is not a child dimension.");
            }
        }

        public int ParentId => Dimension.ParentID;

        public Maybe<Guid> CorrelationId
        {
            get => Dimension.CorrelationId.HasValue ? Maybe.From(Dimension.CorrelationId.Value) : Maybe.None;
            // Assigning Maybe.None stores null, and any other value stores its Guid.
            set => Dimension.CorrelationId = value == Maybe.None ? (Guid?) null : value.GetValueOrThrow();
        }
    }
}
