// Stand-in for the Swrve SDK's RESTResponse (namespace Swrve.REST), the answer type of the project's
// Swrve.REST.IRESTClient. No request is sent, so it holds nothing.
namespace Swrve.REST
{
    public class RESTResponse
    {
    }
}
