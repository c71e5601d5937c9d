namespace Shared.Sql
{
    public static class Sql
    {
        /// <summary>
        /// Quotes a name for use as an identifier: [name], with any ] doubled.
        /// </summary>
        public static string Escape(string name) => Identifier.Create(name).ToString();
    }
}
