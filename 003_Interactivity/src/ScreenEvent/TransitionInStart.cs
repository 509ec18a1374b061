/*
 * An empty ScreenEvent subclass, told apart only by its type, that carries id and screen.
 */
namespace ScreenEvent
{
	public class TransitionInStart : ScreenEvent
	{
	}
}
