/// <summary>
/// Global-namespace event types with no payload, told apart by class alone when raised through the
/// event manager's base event type.
/// </summary>
public class RebootEvent : EventManager.BaseEvent
{
    public RebootEvent()
    {
    }
}

public class BootCompleteEvent : EventManager.BaseEvent
{
    public BootCompleteEvent()
    {
    }
}

public class SkyInitializeCompleteEvent : EventManager.BaseEvent
{
    public SkyInitializeCompleteEvent()
    {
    }
}

public class ScreenLoadComplete : EventManager.BaseEvent
{
    public ScreenLoadComplete()
    {
    }
}

public class TutorialCompleteEvent : EventManager.BaseEvent
{
    public TutorialCompleteEvent()
    {
    }
}
