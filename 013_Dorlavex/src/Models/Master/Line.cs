/*
 * Describes one positioned row of a dashboard, with name, description and display text, holding
 * the widgets placed on it.
 */
namespace Dorlavex.Models.Master
{
    using System.Collections.Generic;
    
    public partial class Line
    {
        /// <summary>
        /// Widgets starts empty, so widgets can be added to a new line at once.
        /// </summary>
        public Line()
        {
            this.Widgets = new HashSet<Widget>();
        }
        public int ID { get; set; }
        public int DashboardID { get; set; }
        public int Position { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Display { get; set; }
        
        public virtual Dashboard Dashboard { get; set; }
        public virtual ICollection<Widget> Widgets { get; set; }
    }
}
