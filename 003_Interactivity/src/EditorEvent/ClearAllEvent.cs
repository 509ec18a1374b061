/*
 * Event type with no data, derived from BaseEvent; the type alone carries the meaning.
 */
using static EventManager;

namespace EditorEvent
{
    public class ClearAllEvent : BaseEvent {

		public ClearAllEvent(){

		}
	}


}
