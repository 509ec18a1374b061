using ZendaTro;
using System.Collections.Generic;

/// <summary>
/// No matchmaking is performed; returns an empty list for GetMatches
/// </summary>
public class DummyMatchmaker : IMatchmaker
{
	private int count;
	public DummyMatchmaker(int count)
	{
		this.count = count;
	}

	/// <summary>
	/// Reports the count given to the constructor, even though GetMatches is always empty.
	/// </summary>
	public int GetNumOpponents()
	{
		return count;
	}

	public bool IsComplete()
	{
		return true;
	}

	/// <summary>
	/// A new empty list on every call.
	/// </summary>
	public IList<GameStateData> GetMatches()
	{
		return new List<GameStateData>();
	}
}
