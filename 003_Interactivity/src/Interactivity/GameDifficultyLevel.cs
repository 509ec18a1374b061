namespace Interactivity
{
	/// <summary>
	/// The two ends of the difficulty range that interactive moments blend their tuning between:
	/// Easier is the lowest level, NEGATIVE_TWO, and Harder the highest, TWO.
	/// </summary>
	public enum GameDifficultyLevel
	{
		Easier = (int)ZendaTro.DifficultyLevel.VERY_EASY,
		Harder = (int)ZendaTro.DifficultyLevel.VERY_HARD
	}
}
