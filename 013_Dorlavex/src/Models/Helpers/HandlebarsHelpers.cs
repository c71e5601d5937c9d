/*
 * Registers a global IfEqual block helper for Handlebars that compares its two arguments as text,
 * rendering the main block on a match and the else block otherwise.
 */
using HandlebarsDotNet;

namespace Dorlavex.Models.Helpers
{
    public class HandlebarsHelpers
    {
        public static void Register()
        {
            // Helper for comparing two values together.
            Handlebars.RegisterHelper("IfEqual", (writer, options, context, args) =>
            {
                if (args.Length != 2)
                {
                    throw new HandlebarsException("{{#IfEqual}} helper must have exactly two arguments");
                }

                // Comparing string forms makes 1 and "1" equal.
                string value1 = args[0].ToString();
                string value2 = args[1].ToString();

                if(value1 == value2)
                    options.Template(ref writer, ref context);
                else
                    options.Inverse(ref writer, ref context);
            });
        }
    }
}
