/*
 * Reports whether the current process runs as a 64-bit process.
 */
namespace Dorlavex.Sync.Client
{
    public class EnvironmentWordSizeProvider : IWordSizeProvider
    {
        public bool Is64Bit => System.Environment.Is64BitProcess;
    }
}
