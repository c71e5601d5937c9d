using Dorlavex.ETL.DatabaseDesigns;
using System;

namespace Dorlavex.Master.Databases.Design
{
    /// <summary>
    /// Exposes one project stream. Setters write straight through to the underlying row.
    /// </summary>
    public class StreamWrapper
    {
        internal StreamWrapper(Dorlavex.Master.Models.Project.Stream stream)
        {
            Stream = stream;
        }

        private Dorlavex.Master.Models.Project.Stream Stream { get; }


        /// <summary>Gets the global id.</summary>
        public Guid GlobalId => Stream.GlobalID.Value;

        /// <summary>Gets and sets the position.</summary>
        public int Position { get => Stream.Position; set => Stream.Position = value; }

        /// <summary>Gets and sets the name of the stream.</summary>
        public StreamName Name { get => (StreamName)Stream.Title; set => Stream.Title = value.Value; }
    }
}
