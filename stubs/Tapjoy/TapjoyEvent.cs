// Stand-in for the Tapjoy plugin's TapjoyEvent (a placement, here the DirectPlay video) and ITapjoyEvent,
// the handler it reports to. No network: Send finds content available; Show plays it to the end. Each
// answer reaches the handler during the next engine frames, as the plugin's answers do.
public interface ITapjoyEvent
{
    void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);

    void ContentDidAppear(TapjoyEvent tapjoyEvent);

    void ContentDidDisappear(TapjoyEvent tapjoyEvent);
}

public class TapjoyEvent
{
    readonly ITapjoyEvent handler;

    public TapjoyEvent(string eventName, ITapjoyEvent eventHandler)
    {
        this.handler = eventHandler;
    }

    /// <summary>Content is loaded with the answer to Send; nothing to load here.</summary>
    public void EnablePreload(bool preload)
    {
    }

    public void Send()
    {
        TapjoyFrameQueue.Enqueue(() => handler?.SendEventSucceeded(this, true));
    }

    public void Show()
    {
        TapjoyFrameQueue.Enqueue(() => handler?.ContentDidAppear(this));
        TapjoyPlugin.PlayAd(TapjoyViewType.VIDEO_AD, () => handler?.ContentDidDisappear(this));
    }
}
