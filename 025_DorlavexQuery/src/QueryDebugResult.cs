/*
 * A tree of debug output. A Section holds child nodes and a Text holds a titled piece of content.
 * Null child lists are replaced with empty ones, so the Nodes collections can always be added to.
 */
using System.Collections.Generic;

namespace Dorlavex.Query
{
    public class QueryDebugResult
    {
        public QueryDebugResult(IList<Node> nodes = null)
        {
            Nodes = nodes ?? new List<Node>();
        }

        public IList<Node> Nodes { get; }

        public abstract class Node
        {
            protected Node()
            {
            }

            /// <summary>
            /// A fixed string per subclass lets consumers tell node kinds apart without checking
            /// the CLR type.
            /// </summary>
            public abstract string Type { get; }

            public string Title { get; protected set; }
        }

        public class Section : Node
        {
            public Section(string title, IList<Node> nodes = null)
            {
                Title = title;
                Nodes = nodes ?? new List<Node>();
            }

            public IList<Node> Nodes { get; }
            public override string Type => "Section";
        }

        public class Text : Node
        {
            public Text(string title, string content)
            {
                Title = title;
                Content = content;
            }

            public string Content { get; }
            public override string Type => "Text";
        }
    }
}
