using System.Collections.Generic;

// Token: 0x020005AC RID: 1452
public static class SceneTracker
{
	// Token: 0x04001B31 RID: 6961
	public static List<Scenes> DoNoTrack = new List<Scenes>
	{
		Scenes.Upgrade
	};
}
