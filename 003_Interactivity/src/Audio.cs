/// <summary>
/// Names the ways a sub-item is picked from an audio item, and the two kinds of sub-item: clip or
/// item.
/// </summary>
public enum AudioPickSubItemMode
{
  Disabled,
  Random,
  RandomNotSameTwice,
  Sequence,
  SequenceWithRandomStart,
  AllSimultaneously,
  TwoSimultaneously,
  StartLoopSequenceWithFirst,
}

public enum AudioSubItemType
{
  Clip,
  Item,
}
