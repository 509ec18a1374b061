/*
 * Streams game events as UTF-8 text over a TCP socket to a remote viewer whose address comes from
 * a JSON file in the temporary cache folder. The constructor resolves that file path and reads the
 * settings. Only when they are enabled does it hook crash, log-line and server-error events and
 * start a background connect. Once the socket arrives on the main thread, Log sends each message.
 * Before that, and after Cleanup unhooks the events and closes the socket, messages are dropped.
 * Lifecycle callbacks send quit, pause and resume markers.
 */
using System;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZendaTro.Util;
using UnityEngine;
using dalnevex.soccer;
using I2.Loc;
using dortelor.tech; //for Loom Util
using LocalizationManager = I2.Loc.LocalizationManager;

/** C# used to generate messages to be sent to a remote viewer that was instantiated and
 * is in the process of listening on the specified port. The message will be about
 * interesting events within the game environment that might not be trackable otherwise.
 * As opposed to relying on a crash report to enable a developer to debug the true cause
 * for a crash, it could instead just explain what events took place just prior to its
 * occurrence.
 **/
public class GameMessageManager : Manager<GameMessageManager>
{
	/// <summary>
	/// Settings deserialized from GameMessageData.json. A missing file yields these defaults, so
	/// enabled stays false and nothing is hooked or connected. sender is filled at run time, not
	/// from the file.
	/// </summary>
	private class GameMessageData
	{
		public bool enabled = false;
		
		public String ServerIP = string.Empty;
		public int ServerPort = 0;
		/// <summary>
		/// Only used to size-check messages in Log; with a value of zero, every non-empty message
		/// fails that assertion.
		/// </summary>
		public int ServerMaxBufferSize = 0;
		
		public Socket sender;
	}
	
	private GameMessageData _gameMessageData;

	// used for distinguishing this data from other PersistentState data.
	private static string userStatePath = "/";
	private static string userStateFilename = "GameMessageData.json";
	private static string fileWithPath;

    public static bool IsEnabled
    {
        get
        {
            // False when no instance exists yet, so callers can test it before the manager has
            // been set up.
            return (_instance != null) && (_instance._gameMessageData.enabled);
        }
    }

	public GameMessageManager()
	{
		// InitFile must run first because ReadGameMessageDataFromFile reads from the static
		// fileWithPath that it builds.
		InitFile();

		_gameMessageData = ReadGameMessageDataFromFile();
		if (_gameMessageData.enabled)
		{
			AddCallbacks();
			ConnectToServer();
		}
	}
	
	/** Simple method which sends this message across the wire
	 */
	public void Log(string message)
	{
		// sender is null until OnServerConnection runs and again after ReleaseSocket, so messages
		// logged before the connection or after cleanup are skipped without error.
		if(_gameMessageData.sender != null)
		{
		    // Start by pushing this message to the remote viewer
		    Byte[] byteMessage = System.Text.Encoding.UTF8.GetBytes(message);
		    // The check only reports the overflow; the full byte array is still handed to Send
		    // below.
		    Debug.Assert(byteMessage.Length <= _gameMessageData.ServerMaxBufferSize,
		                  "Socket Message Exceeds Server Capacity by " 
		                  + (byteMessage.Length-_gameMessageData.ServerMaxBufferSize)+ " bytes! "
                          + "Message will be clipped!");
		                          
		    // Then send
            try
            {
                Int32 numBytesSent = _gameMessageData.sender.Send(byteMessage);
                Debug.Assert(numBytesSent == byteMessage.Length, "Sent only " + numBytesSent + " bytes of " + byteMessage.Length + " bytes! Data may be missing!");
            }
            catch (SocketException e)
		    {
                // Socket failures become a failed assertion carrying the error code and the
                // message text, instead of propagating to the caller.
                Debug.Assert(false, e.Message + " - Socket Error Code: " + e.ErrorCode + "; message = " + message);
            }		
		}
	}
	
	// Static Functions - Global Access
	public static T ReadDataFromFile<T>( string streamPathSubdir, string fullFilename, string dataFilename, bool useStreamingAssetsFile = false) where T : new()
	{
	    // Local mode reads fullFilename only when it exists. Streaming mode joins streamPathSubdir
	    // and dataFilename and reads them through FileUtil. A missing file or empty text falls
	    // through to a fresh new T() with its field defaults.
	    if (!useStreamingAssetsFile)
	    {
	        if (System.IO.File.Exists(fullFilename))
	        {
	            string jsonText = System.IO.File.ReadAllText(fullFilename);
	            return JsonConvert.DeserializeObject<T>(jsonText);
	        }
	    }
	    else
	    {
	        // Both "dortelor" and "dortelor/" yield "dortelor/GameMessageData.json".
	        string streamDir = streamPathSubdir.EndsWith("/") ? dataFilename : "/" + dataFilename;
	        string subpath = streamPathSubdir + streamDir;
	        string jsonText = FileUtil.LoadStreamingAssetsText(subpath);
		
	        if (!string.IsNullOrEmpty(jsonText))
	        {
	            return JsonConvert.DeserializeObject<T>(jsonText);
	        }
	    }
		
		// Reached when the file is absent or the streaming text is empty; for GameMessageData this
		// means the default settings with enabled false.
		return new T ();
	}

	// Application management
	public override void OnApplicationQuit ()
	{
		// The quit marker is sent before Cleanup because Cleanup releases the socket, after which
		// Log does nothing.
		Log("UNITY_APPLICATION_QUIT");
		Cleanup ();
	}

	public override void OnApplicationPause (bool enteringPause)
	{
		if (enteringPause == true)
		{
			Log("UNITY_APPLICATION_PAUSE");
		}
		else
		{
			Log("UNITY_APPLICATION_RESUME");
		}
	}

	public override void OnDestroy ()
	{
		Cleanup();
	}
	
	private static void InitFile()
	{
        // fileWithPath is static, so the path is built once per process and userStatePath is
        // rewritten only on that first pass. For example, a cache path of <cache> gives
        // <cache>/GameMessageData.json.
        if(string.IsNullOrEmpty(fileWithPath)) {
            // prepend existing state path:
            userStatePath = Application.temporaryCachePath + userStatePath;
            fileWithPath = userStatePath + userStateFilename;

            if (!System.IO.Directory.Exists(userStatePath))
            {
                System.IO.Directory.CreateDirectory(userStatePath);
            }
        }
	}

	private void OnServerConnection(Socket s)
	{
		// Runs on the main thread via Loom.QueueOnMainThread; storing the socket here is what lets
		// Log start sending, beginning with the start marker.
		_gameMessageData.sender = s;
		Console.WriteLine("Socket connected to {0}", _gameMessageData.sender.RemoteEndPoint.ToString() );

		Log("UNITY_APPLICATION_START");
	}

	private void OnCrashOccurrence(object sender, EventArgs e)
	{
		// Only CrashEventArgs carry a message and stack trace. Other event args skip the framed
		// block but still send the crash marker and trigger Cleanup.
		DebugManager.CrashEventArgs cea = e as DebugManager.CrashEventArgs;
		if (cea != null)
		{
			Log ("***** CRASH BEGIN *****");
			Log (cea.message);
			Log (cea.stackTrace);
			Log ("***** CRASH END *****");
		}
		Log("UNITY_APPLICATION_CRASH");
		Cleanup();
	}

	private void OnLineLogged(string message)
	{
		Log(message);
	}

	private void OnSkyError(SkyApiSports.ErrorCode code, JObject responseNode)
	{
		string title;
		string message;
		TransactionManager tManager = Manager<GameStateManager>.Instance.TransactionManager;
		// The error code and response are turned into a title and a message, and both are then
		// passed through the localization lookup before sending.
		TransactionManager.GetServerErrorTitleAndMessage(code, responseNode, out title, out message);
		title = LocalizationManager.GetTermTranslation(title, false);
		message = LocalizationManager.GetTermTranslation(message, false);

        Log ("UNITY_APPLICATION_SERVER_ERROR: " + title + " - " + message);
		// After a server error the socket is closed and the events are unhooked, so no further
		// messages reach the viewer.
		Cleanup ();
	}
	
	private GameMessageData ReadGameMessageDataFromFile()
	{
        // Reads the per-user cache file rather than streaming assets, so the "dortelor" subfolder
        // argument plays no part on this path.
        const bool usingStreamingAssetsFile = false;
        return ReadDataFromFile<GameMessageData> ("dortelor", fileWithPath, userStateFilename, usingStreamingAssetsFile);
	}

	private void ConnectToServer()
	{
		// No connection is attempted when ServerIP is empty, even if enabled is true; the
		// callbacks stay hooked, but Log drops everything.
		if(!string.IsNullOrEmpty(_gameMessageData.ServerIP))
		{
            Loom.RunAsync(() =>
            {
                try
                {
                    Socket tmpSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    bool isSocketConnected = false;
                    // Every connect failure, including an unparsable address or a refused
                    // connection, is swallowed and retried at once, so this loop ends only when a
                    // connection succeeds.
                    while (!isSocketConnected)
                    {
                        try
                        {
                            tmpSocket.Connect(System.Net.IPAddress.Parse(_gameMessageData.ServerIP), _gameMessageData.ServerPort);
                            isSocketConnected = true;
                        }
                        catch (ArgumentNullException)
                        {
                            isSocketConnected = false;
                        }
                        catch (System.Net.Sockets.SocketException )
                        {
                            isSocketConnected = false;
                        }
                        catch (Exception)
                        {
                            isSocketConnected = false;
                        }
                    }
                    // The socket handoff is queued to the main thread, so the sender field is set
                    // and the first Log happens there rather than on the background thread.
                    Loom.QueueOnMainThread(() =>
                    {
                        OnServerConnection(tmpSocket);
                    });
                }
                catch (SocketException e)
                {
                    // Connect errors are handled inside the loop, so this catch covers failures
                    // outside it, such as creating the socket.
                    Debug.Assert(false, "SocketException: " + e);
                    Cleanup();
                }
            });
		}
	}

	private void Cleanup ()
	{
		// Repeated calls, such as quit followed by destroy, do nothing extra: removing absent
		// handlers has no effect and ReleaseSocket checks for null.
		RemoveCallbacks ();
        ReleaseSocket ();
	}

	private void AddCallbacks ()
	{
		DebugManager.GetDebugManager().CrashOccurrence += new EventHandler(OnCrashOccurrence);
		// Once connected, every line logged through Debug is forwarded to the viewer.
		Debug.OnLog += new Action<string>(OnLineLogged);
		SkyApiSports.OnError += new Action<SkyApiSports.ErrorCode, JObject>(OnSkyError);
	}
	
	private void RemoveCallbacks ()
	{
		// Freshly created delegates still remove the earlier ones, because delegates with the same
		// target and method compare equal.
		SkyApiSports.OnError -= new Action<SkyApiSports.ErrorCode, JObject>(OnSkyError);
		Debug.OnLog -= new Action<string>(OnLineLogged);

		DebugManager dbg = DebugManager.GetDebugManager();
		// A null debug manager skips only the crash-handler removal; the other two handlers are
		// already removed.
		if (dbg != null)
		{
			dbg.CrashOccurrence -= new EventHandler(OnCrashOccurrence);
		}
	}
	
	private void ReleaseSocket()
	{
        if (_gameMessageData.sender != null)
        {
            try
            {
                // A failing Shutdown is only printed, so Close and the null reset still run.
                _gameMessageData.sender.Shutdown(SocketShutdown.Both);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
            _gameMessageData.sender.Close();
            _gameMessageData.sender = null;
        }
	}
}
