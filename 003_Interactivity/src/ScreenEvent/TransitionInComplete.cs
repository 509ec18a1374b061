namespace ScreenEvent
{
	// Token: 0x020000ED RID: 237
	public class TransitionInComplete : ScreenEvent
	{
	}
}
