namespace Dorlavex.Master.Entities
{
	using System;
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CSharp_DbContext_Types_EF6", "0")]
	public class Query
    {
        public System.Guid ID { get; set; }
        public Nullable<System.Guid> SessionID { get; set; }
        public int DatabaseID { get; set; }
        public string Username { get; set; }
        public string Method { get; set; }
        public string RequestXML { get; set; }
        public Nullable<int> Result { get; set; }
        public string ResultText { get; set; }
        public string CustomXML { get; set; }
        public string MainSQL { get; set; }
        public string TotalSQL { get; set; }
        public string ParetoSQL { get; set; }
        public string CleanSQL { get; set; }
        public string Formatting { get; set; }
        public Nullable<System.DateTime> Moment { get; set; }
        public int RowCount { get; set; }
        public int SQLTime { get; set; }
        public int QETime { get; set; }
        public Nullable<System.DateTime> UserDate { get; set; }
        public Nullable<int> RowLimit { get; set; }
        public Nullable<int> Level { get; set; }
    }
}
