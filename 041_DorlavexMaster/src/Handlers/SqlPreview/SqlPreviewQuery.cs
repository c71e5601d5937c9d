/*
 * Requests a SQL preview: schema, SQL text, a timeout and an optional Top limit, which is null by
 * default.
 */
using Shared.CQS;

namespace Dorlavex.Master.Handlers.SqlPreview
{
	public class SqlPreviewQuery : IQuery<SqlPreviewView>
	{
		public string Schema { get; set; }
		public string Sql { get; set; }
		public int Timeout { get; set; }
        public int? Top { get; set; } = null;
	}
}
