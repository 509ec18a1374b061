using System;
using System.Collections;
using System.Collections.Generic;

namespace Swrve.REST
{
    /// <summary>
    /// Unity compliant RESTClient interface.
    /// Since these methods return an IEnumerator,
    /// they must be wrapped by Unity's StartCoroutine method or adapted to a 3rd party coroutine system.
    /// More details about the prerequisites can be found in RESTClientOptions
    /// </summary>
    public interface IRESTClient
    {
        /// <summary>
        /// Performs an HTTP GET message to the given URL.
        /// Compression is handled internally so no need to encode/compress the data
        /// </summary>
        /// <param name="url">The URL to perform the GET against</param>
        /// <param name="listener">A callback to receive events on successful/unsuccessful message</param>
        /// <returns>IEnumerator so it can be used within an IEnumerator routine</returns>
        IEnumerator Get(string url, Action<RESTResponse> listener);

        /// <summary>
        /// Performs an HTTP POST message to the given URL.
        /// Compression is handled internally so no need to encode/compress the data
        /// </summary>
        /// <param name="url">The URL to perform the POST against</param>
        /// <param name="encodedData">The data to post</param>
        /// <param name="listener">A callback to receive events on successful/unsuccessful messages</param>
        /// <returns>IEnumerator so it can be used within an IEnumerator routine</returns>
        IEnumerator Post(string url, byte[] encodedData, Dictionary<string, string> headers, Action<RESTResponse> listener);
    }
}
