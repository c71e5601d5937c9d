namespace Dorlavex.Master.Entities
{
	using System.Collections.Generic;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Line
    {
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
