/// <summary>
/// Names tier kinds: single, min-max range or min-only range; Count is 3.
/// </summary>
public enum TournamentTierType
{
  Single,
  Range_MinMax,
  Range_Min,
  Count
}
