/*
 * Unity component that registers this installation with a remote HTTP service and sends JSON POST
 * requests to it. InitializeSky is a coroutine: it reads proxy settings and loads a stored
 * installation ID and secret from PlayerPrefs. If either value is missing, it asks the server for
 * new ones and saves them, then reports the outcome through its callback. SendRequest and
 * SendEventsRequest wrap the caller's data in a SkyRequest that carries these credentials and
 * config values, then hand it to a SkyRequestTracker. The tracker serializes the request, posts it
 * with BestHTTP, and records the status code, the parsed JSON body and the completion state. The
 * credentials and proxy values are static, so every SkyClient and every tracker shares them, and a
 * request built before initialization carries whatever values are loaded at that moment, possibly
 * empty.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using dortelor.tech;
using PlatformSettings = dortelor.tech.PlatformSettings;
using Loom = dortelor.tech.Loom;
using dortelor.game;

namespace Sky
{
    public class SkyClient : MonoBehaviour
    {
        /// <summary>
        /// Set only by InitializeSky, and only when the proxy address is a well-formed absolute
        /// URI. SkyRequestTracker.Send reads it for every request. Nothing here sets it back to
        /// false.
        /// </summary>
        public static bool proxyEnabled = false;
        public static Uri proxyUri;

        /// <summary>
        /// Per-instance flag. It becomes true when InitializeSky succeeds and false again after
        /// ClearInstallationIDAndSecret.
        /// </summary>
        private bool initialized = false;

        private static string InstallationPrefsKey = "SkyInstallationID";
        private static string SkySecretPrefsKey = "SkySecret";

        /// <summary>
        /// An empty string means no installation is known. BuildSkyRequest copies this value into
        /// every outgoing request.
        /// </summary>
        public static string installationID = string.Empty;
        private static string skySecret = string.Empty;

        private SkyClientLogger logger;

        void Awake()
        {
            logger = new SkyClientLogger();
        }

        /// <summary>
        /// Every path through this coroutine ends by invoking the callback once, with true only
        /// when both credentials are non-empty and held in memory.
        /// </summary>
        public System.Collections.IEnumerator InitializeSky(System.Action<bool> callback)
        {
            Debug.Log("Initializing Sky");
            PlatformSettings.ProxySettings proxySettings = PlatformSettings.GetProxySettings();
            if (proxySettings.enabled)
            {
                string proxyAddress = proxySettings.GetUri();
                // A malformed proxy address is silently ignored, and requests go out without a
                // proxy.
                if (Uri.IsWellFormedUriString(proxyAddress, UriKind.Absolute))
                {
                    proxyEnabled = true;
                    proxyUri = new Uri(proxyAddress);
                }
            }

            LoadInstallationAndSecret();
            // Both values are required, so if only one is stored, a fresh registration replaces
            // both.
            if (installationID == string.Empty || skySecret == string.Empty)
            {
                Dictionary<string, object> request = new Dictionary<string, object>();
                request["Parameters"] = new Dictionary<string, object>();
                // Because async is true, the tracker serializes off the main thread before
                // sending. The body's Data holds an empty "Parameters" entry, and the credential
                // fields carry whatever was just loaded, possibly empty.
                SkyRequestTracker tracker = SendRequest("api/Generic_v1/HiIAmNewHere", request, null, false, true);
                // Polls once per frame. The tracker reports complete after its HTTP callback runs,
                // including when the response is null.
                while (!tracker.IsComplete())
                    yield return null;

                if (tracker.mIsSuccess)
                {
                    // A missing key yields a null token, which casts to null and becomes an empty
                    // string. A parse failure never reaches this line, because it clears
                    // mIsSuccess first.
                    installationID = (string)tracker.mResponseNode["InstallDocID"] ?? string.Empty;
                    skySecret = (string)tracker.mResponseNode["SecretKey"] ?? string.Empty;

                    // Nothing is saved unless the server returned both values. Otherwise the
                    // statics keep what was read from the response, and initialized stays false.
                    if (installationID.Length > 0 && skySecret.Length > 0)
                    {
                        Debug.Log("Sky initialized successfully\nInstallID:" + installationID);
                        SaveInstallationAndSecret(installationID, skySecret);
                        initialized = true;
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                // Stored credentials are used as they are, without contacting the server.
                Debug.Log("Found existing installation id: " + installationID);
                initialized = true;
                callback(true);
            }
        }

        public bool IsSkyInitialized() {
            return initialized;
        }

        void LoadInstallationAndSecret()
        {
            installationID = PlayerPrefs.GetString(InstallationPrefsKey, string.Empty);
            skySecret = PlayerPrefs.GetString(SkySecretPrefsKey, string.Empty);
        }

        /// <summary>
        /// PlayerPrefs.Save flushes immediately, so the credentials survive a crash right after
        /// registration.
        /// </summary>
        void SaveInstallationAndSecret(string installID, string secret)
        {
            PlayerPrefs.SetString (InstallationPrefsKey, installID);
            PlayerPrefs.SetString(SkySecretPrefsKey, secret);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Clears only the stored copies and leaves the in-memory statics unchanged.
        /// </summary>
        public static void ClearInstallationIDAndSecretFromPlayerPrefs() {
            PlayerPrefs.SetString(InstallationPrefsKey, string.Empty);
            PlayerPrefs.SetString(SkySecretPrefsKey, string.Empty);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Clears both the stored and the in-memory copies, so the next InitializeSky call
        /// registers again.
        /// </summary>
        public void ClearInstallationIDAndSecret() {
            Debug.LogWarning("Wiping Sky Installation!");
            ClearInstallationIDAndSecretFromPlayerPrefs();
            installationID = string.Empty;
            skySecret = string.Empty;
            initialized = false;
        }


        /// <summary>
        /// Posts to SkyConfig.skyHost and returns the tracker at once. Callers either poll
        /// IsComplete or rely on RequestComplete running when the response arrives.
        /// </summary>
        public SkyRequestTracker SendRequest(string modulePath,
            Dictionary<string, object> requestData, string[] UUIDs = null, bool sendTypeData = false, bool async = true, bool useDepreciatedPost = false)
        {
            return _SendRequest(SkyConfig.skyHost, modulePath, requestData, UUIDs, sendTypeData, async);
        }

        /// <summary>
        /// Identical to SendRequest except that it targets SkyConfig.skyEventsHost.
        /// </summary>
        public SkyRequestTracker SendEventsRequest(string modulePath,
            Dictionary<string, object> requestData, string[] UUIDs = null, bool sendTypeData = false, bool async = true)
        {
            return _SendRequest(SkyConfig.skyEventsHost, modulePath, requestData, UUIDs, sendTypeData, async);
        }

        /// <summary>
        /// The tracker gets an empty name. Its hash code is logged together with the path so that
        /// later log lines from the same tracker can be matched up.
        /// </summary>
        private SkyRequestTracker _SendRequest(string hostname, string modulePath,
            Dictionary<string, object> requestData, string[] UUIDs, bool sendTypeData, bool async)
        {
            SkyRequest request = BuildSkyRequest(requestData, UUIDs);
            SkyRequestTracker tracker = new SkyRequestTracker(string.Empty, hostname, modulePath, request, sendTypeData);
            Debug.Log(tracker.GetHashCode() + " _SendRequest " + tracker.mPath, "tracker");
            SendRequest(tracker, async);

            return tracker;
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless UNITY_EDITOR is defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        private void LogRequestSend(string url)
        {
            logger.LogRequestSend(url);
        }

        /// <summary>
        /// With async, serialization runs on a Loom background thread and the HTTP send is queued
        /// back on the main thread. Without it, both happen immediately on the caller's thread.
        /// </summary>
        public void SendRequest(SkyRequestTracker tracker, bool async = true)
        {
            if (async)
            {
                tracker.SendAsync(RequestComplete);
            }
            else
            {
                tracker.Send(RequestComplete);
            }
        }

        /// <summary>
        /// The tracker runs this only when a response object arrived and the tracker is not marked
        /// stale.
        /// </summary>
        public void RequestComplete(SkyRequestTracker request)
        {
            logger.LogRequestComplete(request);
        }

        /// <summary>
        /// Data holds the caller's dictionary itself, not a copy, so later changes to it before
        /// serialization end up in the sent body. A "TeamID" entry is also lifted into the TeamID
        /// field, which Send appends to the URL. For example, {"TeamID": 42} gives TeamID "42" and
        /// a URL ending in "?id=42".
        /// </summary>
        private static SkyRequest BuildSkyRequest(Dictionary<string, object> requestData, string[] UUIDs = null)
        {
            SkyRequest request = new SkyRequest();
            request.InstallationID = installationID;
            request.GameID = SkyConfig.gameID;
            request.SecretKey = skySecret;
            request.Version = SkyConfig.version;
            request.Vendor = SkyConfig.vendor;
            request.DeviceIDs = PlatformSettings.DeviceIDs;
            request.UUIDs = UUIDs;
            // The language is fixed for every request.
            request.Lang = "English";
            request.TuningSignature = TuningCache.Instance.tuningSignature;
            // The top-level Parameters is always empty. Callers that supply "Parameters" (as
            // InitializeSky does) nest it inside Data.
            request.Parameters = new Dictionary<string, object>();

            if (requestData == null)
            {
                request.Data = new Dictionary<string, object>();
            }
            else
            {
                request.Data = requestData;
                if (requestData.ContainsKey("TeamID"))
                {
                    request.TeamID = requestData["TeamID"].ToString();
                }
            }

            return request;
        }
    }

    /// <summary>
    /// The JSON body of every request. The writer settings are created with
    /// NullValueHandling.Ignore, so fields left null, such as TeamID when none was given, are
    /// passed over.
    /// </summary>
    public class SkyRequest
    {
        public string InstallationID;
        public string GameID;
        public string SecretKey;
        public string Version;
        public string Vendor;
        public string Lang;
        public string TeamID;

        public string[] UUIDs;
        public ZendaTro.TuningSignature TuningSignature;
        public Dictionary<string, object> DeviceIDs;

        public Dictionary<string, object> Parameters;
        public Dictionary<string, object> Data;
    }

    public class ForceUpgradeData
    {
        public string message;
        public string link;
    }


    /// <summary>
    /// Tracks one HTTP round trip. mState moves from Unsent to Sent when the request goes out, then
    /// to Complete when BestHTTP calls back.
    /// </summary>
    public class SkyRequestTracker
    {
        /// <summary>
        /// Keyed by mSendTypeData. With true, TypeNameHandling.Auto writes type names where the
        /// runtime type differs from the declared one. With false, no type names are written.
        /// </summary>
        private static hhDictionary<bool, JsonSerializerSettings> writerSettings;

        public string mPostRequestData;
        public string mGETQueryString;
        public string mResponse;

        public string mHost;
        public string mName;
        public string mPath;

        public int mStartTime;
        public int mEndTime;
        public int mRetries;

        public int mResponseCode;
        public SkyRequest mRequest;
        public JObject mResponseNode;

        public HTTPRequest mHttpRequest;
        public Action<SkyRequestTracker> mCallbackAction;

        public RequestState mState;
        public bool mIsSuccess;
        /// <summary>
        /// When this is set, the completion callback is skipped, and a Stale state still counts as
        /// complete for IsComplete.
        /// </summary>
        public bool mIsStale;
        public bool mIsBuilt;
        public bool mSendTypeData;

        static SkyRequestTracker()
        {
            writerSettings = new hhDictionary<bool, JsonSerializerSettings>();
            writerSettings[true] = ZendaTro.SerializerSettings.CreateWriterInstance(TypeNameHandling.Auto, FormatterAssemblyStyle.Full, NullValueHandling.Ignore, DefaultValueHandling.Ignore);
            writerSettings[false] = ZendaTro.SerializerSettings.CreateWriterInstance(TypeNameHandling.None, FormatterAssemblyStyle.Full, NullValueHandling.Ignore, DefaultValueHandling.Ignore);
        }

        public SkyRequestTracker(string name, string host, string path, SkyRequest request, bool sendTypeData = true)
        {
            mRequest = request;
            mPostRequestData = null;
            mHost = host;
            mName = name;
            mPath = path;
            mSendTypeData = sendTypeData;
            // Only the state flags are reset. mPostRequestData and the response fields keep their
            // values, so a resend posts the body built earlier.
            ResetSendState();
        }

        public void ResetSendState()
        {
            mState = RequestState.Unsent;
            mIsBuilt = false;
            mIsStale = false;
            mIsSuccess = false;
        }

		public void BuildRequestData()
		{
			// Uses the settings entry chosen by mSendTypeData, so the same SkyRequest can be sent
			// with or without type names.
			mPostRequestData = JsonConvert.SerializeObject(mRequest, Formatting.None, writerSettings[mSendTypeData]);

			// Rewrites the assembly name and zero version inside any type names so the server sees
			// the ZendaTro assembly and its build version. Without type data the string normally
			// isn't present, and nothing changes.
			mPostRequestData = mPostRequestData.Replace("Assembly-CSharp-firstpass, Version=0.0.0.0",
				                                         "ZendaTro, Version=" + BuildConfig.ZendaTroAssemblyVersion);
			mIsBuilt = true;
		}

        /// <summary>
        /// mState stays Unsent until the queued Send runs on the main thread, so IsComplete stays
        /// false during serialization.
        /// </summary>
        public void SendAsync(Action<SkyRequestTracker> callback = null)
        {
            mCallbackAction = callback;
            Loom.RunAsync(() => {
                System.Console.WriteLine("tracker: SendAsync - BuildRequestData "+this.GetHashCode());
                BuildRequestData();
                Loom.QueueOnMainThread(() =>
                {
                    System.Console.WriteLine("tracker: SendAsync - Send "+this.GetHashCode());
                    // The body is already built at this point, so Send skips rebuilding it.
                    Send(callback);
                });
            });
        }

        public void Send(Action<SkyRequestTracker> callback = null)
        {
            mCallbackAction = callback;

            // The body is built only once. Changes made to mRequest after the first build are not
            // sent unless mPostRequestData is set back to null.
            if (mPostRequestData == null)
            {
                BuildRequestData();
            }

            byte[] postData = System.Text.Encoding.UTF8.GetBytes(mPostRequestData);

            string url = mHost + mPath;
            if (!string.IsNullOrEmpty(mRequest.TeamID))
            {
                // TeamID is appended exactly as it is, without URL escaping.
                url += "?id=" + mRequest.TeamID;
            }

            // POST with keep-alive turned off. BestHTTP calls RequestComplete on this tracker when
            // the request finishes.
            mHttpRequest = new HTTPRequest(new Uri(url), HTTPMethods.Post, false, RequestComplete);
            if (SkyClient.proxyEnabled)
            {
                mHttpRequest.Proxy = new HTTPProxy(SkyClient.proxyUri);
            }
            mHttpRequest.RawData = postData;
            mHttpRequest.DisableRetry = false;
            System.Console.WriteLine("tracker: mHttpRequest.Send(); "+this.GetHashCode());
            mHttpRequest.Send();
            mState = RequestState.Sent;
        }

        public bool IsComplete()
        {
            return mState == RequestState.Complete || mState == RequestState.Stale;
        }


        /// <summary>
        /// Success requires a 2xx status and a body that parses as a JSON object. For example, a
        /// 204 with an empty body fails JObject.Parse, which sets mIsSuccess to false even though
        /// the status is 2xx.
        /// </summary>
        public void RequestComplete(HTTPRequest request, HTTPResponse response)
        {
            mState = RequestState.Complete;
            if (response != null)
            {
                mResponseCode = response.StatusCode;
                mIsSuccess = (mResponseCode >= 200 && mResponseCode < 300);
                mResponse = response.DataAsText;
				Debug.Log(this.GetHashCode() + "***************************** RequestComplete " + this.mPath, "tracker");
				try
                {
                    mResponseNode = JObject.Parse(mResponse);
                }
                catch (Exception)
                {
                    mIsSuccess = false;
                    string filename = "invalidjson_" + "error";
                    // Every invalid body overwrites the same file in the temporary cache folder.
                    File.WriteAllText(Application.temporaryCachePath + "/" + filename + ".response.json", mResponse);
                }
                if (mResponseNode != null)
                {
                    IDictionary<string, JToken> dict = mResponseNode;
                    // The server clock is updated from any JSON response that has ServerTime,
                    // including responses with a failing status.
                    if (dict.ContainsKey("ServerTime"))
                    {
                        double serverTime = dict["ServerTime"].ToObject<double>();
                        ZendaTro.ServerTime.UpdateServerTime(serverTime);
                    }
                }
                if (!mIsSuccess)
                {
                    Debug.Log("Request Failed: " + request.Uri.ToString() + "\nResponseCode: " + response.StatusCode.ToString(), "SkyRequest");
                }

                // The callback fires on both success and failure, but only when a response exists.
                if (mCallbackAction != null && !mIsStale)
                {
                    mCallbackAction(this);
                }

            }
            else
            {
                // A null response, such as a connection failure, leaves the tracker Complete and
                // unsuccessful with no callback, so only pollers of IsComplete notice it.
                mIsSuccess = false;
            }
        }
    }
}
