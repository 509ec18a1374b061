using ZendaTro;
using System.Collections.Generic;
using dalnevex.soccer;

/// <summary>
/// Generates a set of gameStateDatas deterministically from a collection of difficulties;
/// can take a single difficulty or a collection of difficulties
/// </summary>
public class LocalMatchmaker : IMatchmaker
{
	/// <summary>
	/// Filled once in the constructor; later calls return this same list.
	/// </summary>
	private IList<GameStateData> opponents;

	public LocalMatchmaker(IList<string> difficulties) {
		this.opponents = MatchFlowBehaviour.FindOpponents(difficulties);
	}

	public LocalMatchmaker(string difficulty) {
		this.opponents = MatchFlowBehaviour.FindOpponents(difficulty);
	}

	public int GetNumOpponents()
	{
		// Depends entirely on what FindOpponents returned for the given difficulties.
		return opponents.Count;
	}

	/// <summary>
	/// Always complete, since opponents are found when the object is built.
	/// </summary>
	public bool IsComplete()
	{
		return true;
	}

	public IList<GameStateData> GetMatches()
	{
		return opponents;
	}
}
