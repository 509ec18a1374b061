// Stand-in for the BestHTTP plugin's HTTPResponse (namespace BestHTTP): the status code and body of a
// finished request.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        readonly byte[] data;
        string dataAsText;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            this.StatusCode = statusCode;
            this.data = data;
        }

        public int StatusCode { get; private set; }

        /// <summary>The body decoded as UTF-8.</summary>
        public string DataAsText
        {
            get
            {
                if (data == null)
                {
                    return string.Empty;
                }
                return dataAsText ?? (dataAsText = Encoding.UTF8.GetString(data));
            }
        }
    }
}
