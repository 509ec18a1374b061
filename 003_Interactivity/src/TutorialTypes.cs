/// <summary>
/// Names tutorial event sources, click or code, and the screen-transition triggers.
/// </summary>
public enum TutorialEventType
{
  OnClick,
  OnCode
}

public enum TutorialTrigger
{
  Trigger_OnScreenTransitionInComplete,
  Trigger_OnScreenTransitionOutComplete,
  Trigger_OnScreenTransitionInStart
}
