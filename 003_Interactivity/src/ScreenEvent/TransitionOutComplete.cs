namespace ScreenEvent
{
	// Token: 0x020000EE RID: 238
	public class TransitionOutComplete : ScreenEvent
	{
	}
}
