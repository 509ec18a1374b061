/*
 * An EventManager event with no payload; only its type carries meaning.
 */
using static EventManager;

public class MissingCharacterModelError : BaseEvent
{
	public MissingCharacterModelError() 
	{
	}
}
