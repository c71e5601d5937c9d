/*
 * Reads the brand's sync prefix for data item files or tables once, when the class is first used.
 */
using Dorlavex.Branding;

namespace Dorlavex.Sync.Client.DataItems
{
    public static class Branding
    {
        public static string DataItemFileOrTablePrefix = new ConstantBrandProvider().GetBrand().Sync.DataItemFileOrTablePrefix;
    }
}
