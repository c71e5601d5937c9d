namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube
{
    /// <summary>
    /// Naming rules for entity tables. Dimension 3 maps to table [Entity_3], its group column to
    /// [Grp_3], and property 7 to [Cat_7].
    /// </summary>
    internal static class EntityTable
    {
        internal static QuotedIdentifier ForDimensionId(int dimensionId) => new QuotedIdentifier($"Entity_{dimensionId}");

        internal static class Columns
        {
            /// <summary>
            /// Join Field, which is always called LinkField
            /// </summary>
            internal const string Link = "LinkField";
            /// <summary>
            /// ID Field, used to map the Entity Add-Back to a DorlavexCube Dimension
            /// </summary>
            internal const string Id = "ID";

            internal static QuotedIdentifier ForDimensionId(int dimensionId) => new QuotedIdentifier($"Grp_{dimensionId}");
            internal static QuotedIdentifier ForPropertyId(int propertyId) => new QuotedIdentifier($"Cat_{propertyId}");
            /// <summary>
            /// Returns the Link Field defined in <see cref="Link"/>
            /// </summary>
            internal static QuotedIdentifier ForCode() => new QuotedIdentifier(Link);
        }
    }
}
