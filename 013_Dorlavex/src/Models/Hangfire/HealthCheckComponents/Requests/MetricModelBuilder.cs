/*
 * Fluent builder for MetricModel: each With method sets one field and returns the same instance
 * for chaining, and Build validates the values and copies them out. Count defaults to 1 and
 * Product to a fixed name. Moment defaults to the UTC time at which the builder was created, not
 * the time Build runs.
 */
using System;
using Newtonsoft.Json;
using Dorlavex.Cloud.HealthCheck;

namespace Dorlavex.Models.Hangfire.HealthCheckComponents.Requests
{
	public class MetricModelBuilder
	{
		private object Detail { get; set; }
		private string Group { get; set; }
		private string Name { get; set; }
		private int UserID { get; set; }

		private int Count { get; set; } = 1;
		private DateTime Moment { get; set; } = DateTime.UtcNow;
		private string Product { get; set; } = "Dorlavex";

		/// <summary>
		/// Name and Detail are the only required values; Group may stay null and UserID may stay 0.
		/// </summary>
		private void ValidateIsBuildable()
		{
			if (string.IsNullOrWhiteSpace(Name))
				throw new InvalidOperationException("The name for the metric must be specified");
			if (Detail == null)
				throw new InvalidOperationException("The detail for the metric must be specified");
		}

		public MetricModel Build()
		{
			ValidateIsBuildable();

			// Detail can be any object, typically an anonymous type, and is stored as indented
			// JSON text, so any lazy sequences inside it are enumerated here.
			return new MetricModel
			{
				Name = Name,
				Count = Count,
				Group = Group,
				Moment = Moment,
				Detail = JsonConvert.SerializeObject(Detail, Formatting.Indented),
				Product = Product,
				OrgUserID = UserID
			};
		}

		public MetricModelBuilder WithCount(int count)
		{
			Count = count;
			return this;
		}

		public MetricModelBuilder WithDetail(object detail)
		{
			Detail = detail;
			return this;
		}

		public MetricModelBuilder WithGroup(string group)
		{
			Group = group;
			return this;
		}

		public MetricModelBuilder WithMoment(DateTime moment)
		{
			Moment = moment;
			return this;
		}

		public MetricModelBuilder WithName(string name)
		{
			Name = name;
			return this;
		}

		public MetricModelBuilder WithProduct(string product)
		{
			Product = product;
			return this;
		}

		public MetricModelBuilder WithUserID(int userID)
		{
			UserID = userID;
			return this;
		}
	}
}
