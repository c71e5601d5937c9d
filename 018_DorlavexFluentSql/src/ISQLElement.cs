/*
 * Contract for nodes that render SQL text and expose child nodes.
 */
using System.Collections.Generic;

namespace Dorlavex.FluentSql
{
	public interface ISQLElement
	{
		string SQL { get; }
		IEnumerable<ISQLElement> Children { get; }
	}

}
