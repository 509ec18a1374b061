namespace Interactivity
{
  /// <summary>
  /// Defines the possible directions a ball may be thrown or shot in.
  /// <summary>
  public enum BallShotDirection
  {
    LowLeft,
    HighLeft,
    Up,
    HighRight,
    LowRight,
    /// <summary>
    /// None is last (5), not 0, so the default value of this type is LowLeft.
    /// </summary>
    None
  }
}
