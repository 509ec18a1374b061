/// <summary>
/// Names the upgrade screen modes: none, train, combine or swap.
/// </summary>
public enum UpgradeScreenType
{
  None,
  Train,
  Combine,
  Swap
}
