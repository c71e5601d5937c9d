/*
 * Connector parameter kinds. Each member has a Description attribute holding its display label,
 * and TextArea's label contains a space.
 */
using System.ComponentModel;

namespace Dorlavex.Master.Connectors
{
    public enum ConnectorParameterType
    {
        [Description("Text")]
        Text,
        [Description("Text Area")]
        TextArea,
        [Description("Secret")]
        Secret,
        [Description("Private")]
        Private
    }
}
