namespace tech
{
	/// <summary>
	/// A store of values kept for the install across sessions.
	/// </summary>
	public interface IKeyChain
	{
	}
}
