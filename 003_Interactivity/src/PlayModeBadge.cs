/*
 * Base for clickable play-mode badges that set title and body text and can run OnRepeat on a timer
 * every TournamentUtil.TIMER_REPEAT_FREQ seconds (1 s) through InvokeRepeating.
 */
using I2.Loc;

using ZendaTro;

using UnityEngine;

public abstract class PlayModeBadge : MonoBehaviour
{
    [SerializeField]
    public TMPro.TextMeshProUGUI Title;

    [SerializeField]
    public TMPro.TextMeshProUGUI Body;

    private bool _repeating = false;

    protected void SetText(string title, string body)
    {
        if (Title != null)
        {
            Title.text = title;
        }

        if (Body != null)
        {
            Body.text = body;
        }
    }

    /// <summary>
    /// The flag stops a second call from scheduling a duplicate timer; the first tick runs with no
    /// delay.
    /// </summary>
    protected void StartRepeat()
    {
        if (!_repeating)
        {
            _repeating = true;
            // The timer calls the method by name, so the OnRepeat override must keep that name.
            InvokeRepeating("OnRepeat", 0, TournamentUtil.TIMER_REPEAT_FREQ);
        }
    }

    protected void StopRepeat()
    {
        if (_repeating)
        {
            _repeating = false;
            CancelInvoke("OnRepeat");
        }
    }

    public abstract void OnClick();

    protected abstract void OnRepeat();
}
