/*
 * Classifies a web request result: no error, network error, or an application error in header or
 * body.
 */
namespace Swrve.Helpers
{
    public enum WwwDeducedError
    {
        NoError,
        NetworkError,
        ApplicationErrorHeader,
        ApplicationErrorBody
    }
}
