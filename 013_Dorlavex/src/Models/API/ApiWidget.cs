/*
 * Widget tied to a line by LineId, with an optional database. It carries its query and its own
 * definition as two separate XML strings.
 */
namespace Dorlavex.Models.API
{
    public class ApiWidget
    {
        public int? DatabaseId { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public int LineId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        public string QueryXml { get; set; }

        public string Xml { get; set; }
    }
}
