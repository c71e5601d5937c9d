/*
 * A plain named item with an integer ID; the name-only constructor leaves ID at 0.
 */
using System;

namespace Dorlavex.Database.Metadata
{
	[Serializable]
	public class Scalar
	{
		public Scalar()
		{
		}

		public Scalar(string name)
		{
			Name = name;
		}

		public Scalar(int id, string name)
		{
			ID = id;
			Name = name;
		}

		public int ID { get; set; }

		public string Name { get; set; }
	}
}
