/*
 * Swaps team names for one localized opponent name while the PlayerPrefs flag is 1. Awake stores
 * the default 0 if the key is missing, and Start caches the translation once in a static field.
 * Before Start has run, a filtered name comes back empty.
 */
using UnityEngine;
using I2.Loc;


public class TeamNameUtil : UnityEngine.MonoBehaviour {

	public const string PLAYER_PREFS_KEY = "TeamNamesFiltered";
	private const int DEFAULT_PLAYER_PREFS_VALUE = 0;
	private const string OPPONENT_LOC_KEY = "FE_FILTERED_OPPONENT_NAME";

	private static string _localizedOpponentName = string.Empty;

	private void Awake()
	{
		ReEnable ();
	}

	private void Start()
	{
		Debug.Assert(_localizedOpponentName == string.Empty);
		_localizedOpponentName = LocalizationManager.GetTermTranslation(OPPONENT_LOC_KEY, false);
	}

	private void ReEnable()
	{
		if( !PlayerPrefs.HasKey(PLAYER_PREFS_KEY) )
		{
			PlayerPrefs.SetInt(PLAYER_PREFS_KEY, DEFAULT_PLAYER_PREFS_VALUE);
		}
	}

	public static string GetFilteredTeamName(ZendaTro.TeamData data)
	{
		return GetFilteredTeamName(data.name);
	}

	public static string GetFilteredTeamName(string name)
	{
		string result = name;
		//1 == Filtered, 0 = NOT Filtered
		if (PlayerPrefs.GetInt (PLAYER_PREFS_KEY, DEFAULT_PLAYER_PREFS_VALUE) == 1) 
		{
			// The static translation is returned whatever the name is.
			return _localizedOpponentName;
		}

		return result;
	}

}
