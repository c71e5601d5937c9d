/*
 * Holds a widget's size, grid placement, query XML and settings, keeping the settings both as an
 * XML string and as a parsed WidgetXml. Setting either form updates the other's backing field, and
 * the parsed form is built from the string only when first read.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Widget
    {
        private WidgetXml _parsedWidgetXml;
        private string _xml;

        public int? DatabaseID { get; set; }
        public string Description { get; set; }
        public string FilterOrder { get; set; }
        public int? GridHeight { get; set; }
        public int? GridWidth { get; set; }
        public int? GridXPosition { get; set; }
        public int? GridYPosition { get; set; }
        public int Height { get; set; }
        public int ID { get; set; }
        public bool IsFilterable { get; set; }
        public bool IsMinimised { get; set; }
        public int LineID { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime ModifiedOn { get; set; }
        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }
        public int Position { get; set; }
        public string QueryXml { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }

        public WidgetXml WidgetXml
        {
            get
            {
                // Null or empty Xml yields a new empty WidgetXml, which is cached like any other
                // parse; edits to the returned object reach Xml only once it is assigned back.
                if (_parsedWidgetXml == null)
                {
                    _parsedWidgetXml = WidgetXml.FromXml(Xml);
                }
                return _parsedWidgetXml;
            }
            set
            {
                // Order matters: the Xml setter clears the cache, so the object must be stored
                // after it; value must not be null.
                Xml = value.ToString(false);
                _parsedWidgetXml = value;
            }
        }

        public int Width { get; set; }

        public string Xml
        {
            get => _xml;
            set
            {
                // Discarding the cached parse makes the next WidgetXml read reflect this text.
                _parsedWidgetXml = null;
                _xml = value;
            }
        }
    }
}
