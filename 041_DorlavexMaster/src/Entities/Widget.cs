namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Widget
    {
        public int ID { get; set; }
        public int LineID { get; set; }
        public int Position { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool IsMinimised { get; set; }
        public bool IsFilterable { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Nullable<int> GridWidth { get; set; }
        public Nullable<int> GridHeight { get; set; }
        public Nullable<int> GridXPosition { get; set; }
        public Nullable<int> GridYPosition { get; set; }
        public Nullable<int> DatabaseID { get; set; }
        public string QueryXml { get; set; }
        public string Xml { get; set; }
        public System.DateTime ModifiedOn { get; set; }
        public Nullable<bool> HideSearchBox { get; set; }
        public string FilterOrder { get; set; }
    
        public virtual EFDatabase Database { get; set; }
        public virtual Line Line { get; set; }
    }
}
