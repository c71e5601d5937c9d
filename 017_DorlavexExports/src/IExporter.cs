/*
 * Contracts for running an export and reading its result as bytes.
 */
namespace Dorlavex.Exports
{
    public interface IExporter
    {
        IExportResult Run();
    }

    public interface IExportResult
    {
        byte[] GetOutput();
    }
}
