namespace Dorlavex.Master.Entities
{
	using System;

	[System.CodeDom.Compiler.GeneratedCode("CSharp_DbContext_Types_EF6", "0")]
	public 	partial 	class  CustomPeriod
	{
		public int ID { get; set; }

		public int CustomPeriodTypeID { get; set; }

		public string Name { get; set; }

		public DateTime StartAt { get; set; }

		public DateTime EndAt { get; set; }

		public int CustomYear { get; set; }

		public virtual CustomPeriodType CustomPeriodType { get; set; }

		public bool ValueEquals(CustomPeriod other)
		{
			if (other == null)
			{
				return false;
			}

			return Name == other.Name
				&& StartAt == other.StartAt
				&& EndAt == other.EndAt
				&& CustomYear == other.CustomYear
				&& this.CustomPeriodType?.Name == other.CustomPeriodType?.Name;
		}
	}
}
