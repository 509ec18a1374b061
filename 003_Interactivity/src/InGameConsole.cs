/*
 * Keeps a list of log messages and draws it as an IMGUI window, with buttons to filter by type and
 * change font size. A second page shows the team ID, the private code, and text snapshots of game
 * and screen state. UpdateEnabled is the one path that opens or closes the window. It is reached
 * by holding Z and pressing T, by holding a touch or the left mouse button for over five seconds,
 * or when LogCallBack gets an error. While the window is open it turns off ScreenManager's global
 * input. OnGUI draws through Display, which ends with ShowButtons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dalnevex.soccer;

public class InGameConsole : MonoBehaviour 
{
	/// <summary>
	/// This field hides Behaviour.enabled, so changing it does not stop Update or OnGUI from being
	/// called; OnGUI checks it itself.
	/// </summary>
	public bool enabled = false;
	private const string USER_INFO_REGION_DELIIMETER = "==================================================\n";
	private const string USER_INFO_REGION_TITLE_FORMAT = "*** {0} ***\n\n";
	public class ConsoleMessage
	{
		public string condition;
		public string stackTrace;
		public LogType type;
		
		public ConsoleMessage(string condition, string stackTrace, LogType type)
		{
			this.condition = condition;
			this.stackTrace = stackTrace;
			this.type = type;
		}
	}
	
	public int logLimit = 100;
	
	int fontSize = 16;
	
	bool showLogs = true;
	bool showWarnings = true;
	bool showErrors = true;
	
	/// <summary>
	/// Entries below index savedErrors are errors or exceptions that trimming has pinned and will
	/// not remove.
	/// </summary>
	List<ConsoleMessage> logs;
	
	Vector2 scrollPosition;
	Vector2 buttonScrollPosition;
	
	string cachedUserGameStateData = string.Empty;
	string cachedUserNavigationData = string.Empty;
	string cachedUserPreviousScreensData = string.Empty;
	
	bool cachedGlobalInputEnabled = true;
	bool showUserInfo;
	
	float timer;
	Rect window;

	bool displayErrors = true;
	/// <summary>
	/// Counts the pinned error entries at the front of logs; trimming starts looking at this index.
	/// </summary>
	int savedErrors = 0;
	
	private void Awake() 
	{
		Destroy(this);
	}
	
	public void OnDestroy()
	{
		Application.RegisterLogCallback(null);
	}

	private void LogCallBack(string condition, string stackTrace, LogType type) 
	{
		if(displayErrors)
		{
			if(type == LogType.Exception || type == LogType.Error)
			{
				//ignore glsl spam
				if(!condition.Contains("GLSL"))
				{
					// Logs and warnings are hidden so the window that opens shows errors first.
					showLogs = false;
					showWarnings = false;
					
					UpdateEnabled(true);
				}
			}
		}
		// Nothing is added once every entry is a pinned error, unless the list is empty.
		if(savedErrors < logs.Count || logs.Count == 0)
		{
			logs.Add(new ConsoleMessage(condition, stackTrace, type));
		}
		
		//Remove old entries, make sure we don't remove errors or exceptions
		if(logs.Count > 100)
		{
			// Example: with 101 entries and savedErrors 0, a warning at index 0 is removed,
			// leaving 100. If index 0 is an error, savedErrors becomes 1 and the entry at index 1
			// is removed instead.
			if(logs[savedErrors].type == LogType.Error || logs[savedErrors].type == LogType.Exception)
			{
				++savedErrors;
			}
			if(savedErrors < logs.Count)
			{
				logs.RemoveAt(savedErrors);
			}
		}
	}
	
	void Update()
	{
		// The check runs before the time is added, so the toggle fires on the frame after the hold
		// passes five seconds. The reset means a hold that goes on fires again five seconds later.
		if(timer > 5.0f)
		{
			UpdateEnabled(true);
			timer = 0;
		}

		// Time builds up only while a touch or the left button is held; a release resets it.
		if(Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			timer += Time.deltaTime;
		}
		else
		{
			timer = 0;
		}
		
		//Toggle InGameConsole with(Z and T at same time)
		if(Input.GetKey(KeyCode.Z) && Input.GetKeyDown(KeyCode.T))
		{
			UpdateEnabled(!enabled);
		}

	}

	void UpdateEnabled(bool newEnabled)
	{
		// Input is changed only when the state really flips, so opening an already open console
		// leaves input alone.
		bool toggleInput = newEnabled != enabled;
		enabled = newEnabled;
		if(toggleInput)
		{
			if(ScreenManager.Initialized)
			{
				bool inputEnabled = ScreenManager.Instance.IsGlobalInputEnabled();
				if(enabled)
				{
					//If the input is NOT enabled the console is being toggled from elsewhere
					if(inputEnabled)
					{
						cachedGlobalInputEnabled = inputEnabled;
						ScreenManager.Instance.ToggleGlobalInput(false);
					}
				}
				else
				{
					if(!inputEnabled)
					{
						//Only update input if we've forced input to be disabled here, otherwise
						//the toggle could be elsewhere.
						ScreenManager.Instance.ToggleGlobalInput(cachedGlobalInputEnabled);
					}
				}
			}
		}
	}
	
	void OnGUI()
	{
		if (enabled)
		{
			GUI.backgroundColor = Color.black;

			// The title is blank on the user info page.
			GUILayout.Window(0, window, this.Display, showUserInfo ? string.Empty : "In Game Console");
		}
	}
	
	//Display function for the console
	private void Display(int windowId)
	{
		GUI.backgroundColor = Color.white;
		
		GUILayout.BeginVertical();
		
		// Styles are rebuilt on every draw, so a fontSize change shows up on the next frame.
		GUIStyle log = new GUIStyle();
		log.normal.textColor = Color.white;
		log.fontSize = fontSize;
		
		if(showUserInfo)
		{
			GUILayout.BeginVertical();
			
			TeamInformation(log);
			
			// Both pages share scrollPosition, and each is at least the screen size less 100
			// pixels in each direction.
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.MinWidth(Screen.width - 100), GUILayout.MinHeight(Screen.height - 100));
			
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("Capture Game State Screen Shot"))
			{
				// Snapshots are stored as strings, so the labels keep showing the captured text
				// until it is captured again or the page is closed.
				cachedUserGameStateData = USER_INFO_REGION_DELIIMETER;
				cachedUserGameStateData += string.Format(USER_INFO_REGION_TITLE_FORMAT, "GAME STATE");
				cachedUserGameStateData += GameStateManager.Instance.GetGameStateProxy(ZendaTro.TeamType.User).ToJson();
			}
			// The button is evaluated first, so it is always drawn; ScreenManager.Initialized only
			// decides whether a click captures anything.
			if(GUILayout.Button("Capture Screen State") && ScreenManager.Initialized)
			{
				cachedUserNavigationData = USER_INFO_REGION_DELIIMETER;
				cachedUserNavigationData += string.Format(USER_INFO_REGION_TITLE_FORMAT, "USER NAVIGATION");
				cachedUserNavigationData += ScreenManager.Instance.GetUserNavigationString();
				
				cachedUserPreviousScreensData = USER_INFO_REGION_DELIIMETER;
				cachedUserPreviousScreensData += string.Format(USER_INFO_REGION_TITLE_FORMAT, "PREVIOUS SCREEN(S)");
				cachedUserPreviousScreensData += ScreenManager.Instance.GetPreviousScreensString();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.Label(cachedUserPreviousScreensData, log);
			GUILayout.Label(cachedUserNavigationData, log);
			GUILayout.Label(cachedUserGameStateData, log);
			
			GUILayout.EndScrollView();
			
			GUILayout.EndVertical();
		}
		else
		{
			GUIStyle warningLog = new GUIStyle();
			warningLog.normal.textColor = Color.yellow;
			warningLog.fontSize = fontSize;
			
			GUIStyle errorLog = new GUIStyle();
			errorLog.normal.textColor = Color.red;
			errorLog.fontSize = fontSize;
			
			log.wordWrap = true;

			//Scroll window
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, true, true, GUILayout.MinWidth(Screen.width - 100), GUILayout.MinHeight(Screen.height - 100));
			
			for (int i = 0; i < logs.Count; i++)
			{
				// Plain logs show only their message. Warnings are yellow. Every other type,
				// including Assert, is red with its stack trace.
				if(logs[i].type == LogType.Log)
				{
					if(showLogs)
					{
						GUILayout.Label(logs[i].condition, log);
					}
				}
				else if(logs[i].type == LogType.Warning)
				{
					if(showWarnings)
					{
						GUILayout.Label(logs[i].condition + "\n " + logs[i].stackTrace, warningLog);
					}
				}
				else
				{
					if(showErrors)
					{
						GUILayout.Label(logs[i].condition + "\n " + logs[i].stackTrace, errorLog);
					}
				}
			}
			GUILayout.EndScrollView();
		}
		
		GUILayout.EndVertical();
		
		// Called after the main vertical group closes, so the button bar sits below the content.
		ShowButtons();
	}
	
	private void ShowButtons()
	{
		// A 45 pixel strip with a horizontal scrollbar lets the buttons scroll sideways when they
		// do not fit.
		buttonScrollPosition = GUILayout.BeginScrollView(buttonScrollPosition, true, false, GUILayout.Height(45));
		
		GUILayout.BeginHorizontal();
		
		GUIStyle button = new GUIStyle(GUI.skin.GetStyle("Button"));
		
		//Close
		if(GUILayout.Button("Exit", button))
		{
			UpdateEnabled(false);
		}
		
		GUILayout.Space(10);
		
		GUI.backgroundColor = showUserInfo ? Color.green : Color.red;
		if(GUILayout.Button("More Options", button))
		{
			showUserInfo = !showUserInfo;
			// Leaving the user info page throws away captured snapshots, so returning shows empty
			// labels.
			if(!showUserInfo)
			{
				cachedUserGameStateData = string.Empty;
				cachedUserNavigationData = string.Empty;
				cachedUserPreviousScreensData = string.Empty;
			}
		}
		GUI.backgroundColor = Color.white;
	
		// The type filters appear only on the log page.
		if(!showUserInfo)
		{
			//Show Logs
			GUI.backgroundColor = (showLogs && !showUserInfo) ? Color.green: Color.red;
			if(GUILayout.Button("Logs", button))
			{
				showLogs = !showLogs;
			}
			
			//Show Warnings
			GUI.backgroundColor = (showWarnings && !showUserInfo) ? Color.green: Color.red;
			if(GUILayout.Button("Warnings", button))
			{
				showWarnings = !showWarnings;
			}
			
			//Show Errors
			GUI.backgroundColor = (showErrors && !showUserInfo) ? Color.green: Color.red;
			if(GUILayout.Button("Errors", button))
			{
				showErrors = !showErrors;
			}
			GUI.backgroundColor = Color.white;

		}
		//Increase Font
		if(GUILayout.Button("Increase Font", button))
		{
			++fontSize;
		}
		
		//Decrease Font
		if(GUILayout.Button("Decrease Font", button))
		{
			--fontSize;
		}
		
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndScrollView();
	}
	
	#region User Info Utils
	/// <summary>
	/// Returns at the first missing manager, proxy or user data, so no team labels are drawn until
	/// all three exist.
	/// </summary>
	private static void TeamInformation(GUIStyle log)
	{
		GameStateManager gm = GameStateManager.Instance;
		if( gm == null){
			return;
		}
		
		ZendaTro.GameStateProxy gs = gm.GetGameStateProxy(ZendaTro.TeamType.User);
		if(gs == null){
			return;
		}
		
		ZendaTro.UserData ud = gs.user;
		if(ud == null){
			return;
		}
		
		GUILayout.Label("Team ID: " + gs.id.ToString(), log);
		GUILayout.Label("Private Code: " + ud.privateCode, log);	
	}
	#endregion //USER INFO UTILS
}
