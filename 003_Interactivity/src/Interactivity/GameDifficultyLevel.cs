namespace Interactivity
{
	/// <summary>
	/// The two ends of the difficulty scale that interactive moments blend their tuning between:
	/// Easier is the easiest difficulty level, Harder the hardest.
	/// </summary>
	public enum GameDifficultyLevel
	{
		Easier = (int)ZendaTro.DifficultyLevel.VeryEasy,
		Harder = (int)ZendaTro.DifficultyLevel.VeryHard
	}
}
