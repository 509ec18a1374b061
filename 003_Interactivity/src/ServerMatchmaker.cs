using ZendaTro;
using System.Collections.Generic;
using dalnevex.soccer;

/// <summary>
/// Asks the server for opponents through SkyApiSports.FindOpponents. Start sends the request and
/// the matchmaker is complete once the answer has come back; on a server error the list is empty.
/// </summary>
public class ServerMatchmaker : IMatchmaker
{
	private int numOpponents;
	private bool complete;
	private IList<GameStateData> opponents = new List<GameStateData>();

	private ServerMatchmaker(int numOpponents)
	{
		this.numOpponents = numOpponents;
	}

	public static ServerMatchmaker Start(string teamId, int numTeams, GameType gameType, string tournamentUID)
	{
		ServerMatchmaker matchmaker = new ServerMatchmaker(numTeams);
		CoroutineManager.StartCoroutine(SkyApiSports.FindOpponents(teamId, numTeams, gameType, tournamentUID, matchmaker.OnOpponentsFound));
		return matchmaker;
	}

	private void OnOpponentsFound(int error, List<GameStateData> found)
	{
		opponents = found;
		complete = true;
	}

	/// <summary>
	/// The number asked for, known before the server answers.
	/// </summary>
	public int GetNumOpponents()
	{
		return numOpponents;
	}

	public bool IsComplete()
	{
		return complete;
	}

	public IList<GameStateData> GetMatches()
	{
		return opponents;
	}
}
