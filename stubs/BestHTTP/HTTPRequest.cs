// Stand-in for the BestHTTP plugin's HTTPRequest (namespace BestHTTP): a real HTTP request over
// System.Net.Http. The request runs off the main thread; its callback is called during an engine frame
// (HTTPUpdateDelegator.Update), as the plugin does.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// This stub defines only Post, while the plugin's enum also has Get, Put, Delete and other
    /// methods.
    /// </summary>
    public enum HTTPMethods
    {
        Post
    }

    public sealed class HTTPRequest
    {
        static readonly HttpClient directClient = CreateClient(null);
        static readonly ConcurrentDictionary<Uri, HttpClient> proxyClients = new ConcurrentDictionary<Uri, HttpClient>();

        readonly HTTPMethods methodType;
        readonly OnRequestFinishedDelegate callback;

        /// <summary>
        /// isKeepAlive is ignored here, while the plugin uses it to decide whether the connection
        /// is kept open; connection reuse is left to HttpClient.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            this.Uri = uri;
            this.CurrentUri = uri;
            this.methodType = methodType;
            this.callback = callback;
        }

        public Uri Uri { get; private set; }

        /// <summary>The address the response came from (differs from Uri after a redirect).</summary>
        public Uri CurrentUri { get; private set; }

        public byte[] RawData { get; set; }

        /// <summary>When false, a request that fails to connect is sent once more.</summary>
        public bool DisableRetry { get; set; }

        public HTTPProxy Proxy { get; set; }

        /// <summary>Set when the request ended with an error instead of a response.</summary>
        public Exception Exception { get; private set; }

        public HTTPRequest Send()
        {
            HTTPUpdateDelegator.CheckInstance();
            Task.Run(RunAsync);
            return this;
        }

        async Task RunAsync()
        {
            HttpClient client = Proxy == null ? directClient : proxyClients.GetOrAdd(Proxy.Address, CreateClient);
            int tries = DisableRetry ? 1 : 2;
            HTTPResponse response = null;
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    using (HttpRequestMessage message = new HttpRequestMessage(ToHttpMethod(methodType), Uri))
                    {
                        if (RawData != null)
                        {
                            message.Content = new ByteArrayContent(RawData);
                        }
                        using (HttpResponseMessage reply = await client.SendAsync(message).ConfigureAwait(false))
                        {
                            byte[] data = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            CurrentUri = reply.RequestMessage != null && reply.RequestMessage.RequestUri != null ? reply.RequestMessage.RequestUri : Uri;
                            response = new HTTPResponse((int)reply.StatusCode, data);
                        }
                    }
                    break;
                }
                catch (HttpRequestException e) when (attempt < tries)
                {
                    Debug.LogWarning("BestHTTP: retrying " + Uri + " after " + e.Message);
                }
                catch (Exception e)
                {
                    Exception = e;
                    break;
                }
            }
            HTTPUpdateDelegator.Enqueue(() => callback?.Invoke(this, response));
        }

        static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Post:
                default:
                    return HttpMethod.Post;
            }
        }

        static HttpClient CreateClient(Uri proxyAddress)
        {
            HttpClientHandler handler = new HttpClientHandler();
            handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            if (proxyAddress != null)
            {
                handler.Proxy = new WebProxy(proxyAddress);
                handler.UseProxy = true;
            }
            // The plugin's default timeout for a whole request is 60 seconds.
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
        }
    }

    /// <summary>
    /// Hidden object that lives across scene loads and calls the finished requests' callbacks each frame.
    /// </summary>
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        static HTTPUpdateDelegator instance;
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

        internal static void CheckInstance()
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        internal static void Enqueue(Action action)
        {
            finished.Enqueue(action);
        }

        void Update()
        {
            Action action;
            while (finished.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
