/*
 * Holds string constants in three nested groups: command values, key names and element type
 * values. Being const, each value is copied into every compiled caller, so changing one means
 * rebuilding assemblies that reference it.
 */
namespace Dorlavex.Constants
{
    public static class EditDatabaseConstants
    {
        public static class Command
        {
            public const string RENAME = "rename";
            public const string REORDER = "reorder";
        }

        /// <summary>
        /// Key names are camelCase while the other groups' values are lowercase.
        /// </summary>
        public static class DtoKeys
        {
            public const string COMMAND_KEY = "command";
            public const string ELEMENT_TYPE_KEY = "elementType";
            public const string GLOBAL_ID_KEY = "globalId";
            public const string NAME_KEY = "name";
            public const string ORDERING_KEY = "ordering";
        }

        public static class ElementType
        {
            public const string DIMENSION = "dimension";
            public const string STREAM = "stream";
            public const string PROPERTY = "property";
            public const string MEASURE = "measure";
        }
    }
}
