using UnityEngine;

namespace ScreenEvent
{
	// Token: 0x020000EC RID: 236
	public class ToggleGlobalInput : EventManager.BaseEvent
	{
		// Token: 0x06000962 RID: 2402 RVA: 0x00040315 File Offset: 0x0003E715
		public ToggleGlobalInput(bool inputEnabled)
		{
			// True turns input across the screens on, false turns it off.
			this.inputEnabled = inputEnabled;
		}

		// Token: 0x040007DE RID: 2014
		public bool inputEnabled;
	}
}
