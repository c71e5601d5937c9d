// Stand-in for Swashbuckle.Examples: gives the example object shown for a request or response.
namespace Swashbuckle.Examples
{
    public interface IExamplesProvider
    {
        object GetExamples();
    }
}
