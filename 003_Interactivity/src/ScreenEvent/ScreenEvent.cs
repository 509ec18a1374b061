using UnityEngine;

namespace ScreenEvent
{
	// Token: 0x020000EB RID: 235
	public class ScreenEvent : EventManager.BaseEvent
	{
		// Token: 0x170000CB RID: 203
		// (get) Token: 0x0600095E RID: 2398 RVA: 0x000402F3 File Offset: 0x0003E6F3
		// (set) Token: 0x0600095F RID: 2399 RVA: 0x000402FB File Offset: 0x0003E6FB
		public Scenes id { get; set; }

		// Token: 0x170000CC RID: 204
		// (get) Token: 0x06000960 RID: 2400 RVA: 0x00040304 File Offset: 0x0003E704
		// (set) Token: 0x06000961 RID: 2401 RVA: 0x0004030C File Offset: 0x0003E70C
		public UIScreen screen { get; set; }
	}
}
