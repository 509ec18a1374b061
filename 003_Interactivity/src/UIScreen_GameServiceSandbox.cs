using UnityEngine;
using UnityEngine.UI;
using System;

public class UIScreen_GameServiceSandbox : MonoBehaviour
{
	private IHHGameService _GameService;
	private string _LeaderboardId;
	private string _AchievementId;

	public string GPGLeaderboardId;
	public string GPGAchievementId;

	public string AppStoreLeaderboardId;
	public string AppStoreAchievementId;

	public Text PlayerAlias;
	public Text PlayerId;

	public Text Console;

	public InputField ScoreInput;

	// Use this for initialization
	void OnEnable()
	{
		_GameService = HHGameServiceManager.Instance();

		_GameService.Authenticated += OnAuthenticated;
		_GameService.FailedToAuthenticate += OnFailedToAuthenticate;
		_GameService.ScorePosted += OnScorePosted;
		_GameService.FailedToPostScore += OnFailedToPostScore;
	}

	void OnDisable()
	{
		_GameService.Authenticated -= OnAuthenticated;
		_GameService.FailedToAuthenticate -= OnFailedToAuthenticate;
		_GameService.ScorePosted -= OnScorePosted;
		_GameService.FailedToPostScore -= OnFailedToPostScore;
	}
	
	void Start ()
	{
		// Set the leaderboard and achievement ids to use.

	#if UNITY_ANDROID
		_LeaderboardId = GPGLeaderboardId;
		_AchievementId = GPGAchievementId;
	#else
		_LeaderboardId = AppStoreLeaderboardId;
		_AchievementId = AppStoreAchievementId;
	#endif
	}

	public void BTN_Authenticate_OnClick()
	{
		_GameService.Authenticate();
	}

	public void BTN_Back_OnClick()
	{
	}

	public void BTN_ShowLeaderboards_OnClick()
	{
		_GameService.ShowLeaderboards();
	}

	public void BTN_ShowAchievements_OnClick()
	{
		_GameService.ShowAchievements();
	}

	public void BTN_PostScore_OnClick()
	{
		long score = 0;
		try
		{
			score = Convert.ToInt64(ScoreInput.text);
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}

		_GameService.PostScore(score, _LeaderboardId);
	}

	public void BTN_PostTotalWins()
	{
		if(HHGameServiceManager.Instance().IsSignedIn == true)
		{
			ZendaTro.TeamData myData = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.GetMyTeamData();
			HHGameServiceManager.Instance().PostScore(myData.record.Wins, string.Empty);
		}
	}

	void OnAuthenticated()
	{
		PlayerAlias.text = _GameService.GetPlayerAlias();
		PlayerId.text = _GameService.GetPlayerId();

		Console.text = "Player is authenticated";
	}

	void OnFailedToAuthenticate(string errorMsg)
	{
		Console.text = "Failed to authenticate player";
	}

	void OnScorePosted(string leaderboardId)
	{
		Console.text = "Score posted";
	}

	void OnFailedToPostScore(string errorMsg)
	{
		Console.text = "Failed to post score. " + errorMsg;
	}
}
