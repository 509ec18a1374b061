// Stand-in for the BestHTTP plugin's HTTPProxy (namespace BestHTTP): the proxy a request is sent through.
using System;

namespace BestHTTP
{
    public sealed class HTTPProxy
    {
        public HTTPProxy(Uri address)
        {
            this.Address = address;
        }

        public Uri Address { get; private set; }
    }
}
