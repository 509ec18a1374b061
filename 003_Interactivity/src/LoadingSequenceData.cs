using UnityEngine;

// Token: 0x0200024E RID: 590
public class LoadingSequenceData
{
	// Token: 0x060010CD RID: 4301 RVA: 0x0006E2F5 File Offset: 0x0006C6F5
	public LoadingSequenceData(Scenes scene, bool startEnabled, bool preload = false)
	{
		// StartEnabled and Preload are fixed at construction; the setters are private.
		this.Scene = scene;
		this.StartEnabled = startEnabled;
		// Preload defaults to false; ModalDialog is the only scene in the main sequence that sets
		// it.
		this.Preload = preload;
	}

	// Token: 0x170001CB RID: 459
	// (get) Token: 0x060010CE RID: 4302 RVA: 0x0006E312 File Offset: 0x0006C712
	// (set) Token: 0x060010CF RID: 4303 RVA: 0x0006E31A File Offset: 0x0006C71A
	public Scenes Scene { get; private set; }

	// Token: 0x170001CC RID: 460
	// (get) Token: 0x060010D0 RID: 4304 RVA: 0x0006E323 File Offset: 0x0006C723
	// (set) Token: 0x060010D1 RID: 4305 RVA: 0x0006E32B File Offset: 0x0006C72B
	public bool StartEnabled { get; private set; }

	// Token: 0x170001CD RID: 461
	// (get) Token: 0x060010D2 RID: 4306 RVA: 0x0006E334 File Offset: 0x0006C734
	// (set) Token: 0x060010D3 RID: 4307 RVA: 0x0006E33C File Offset: 0x0006C73C
	public bool Preload { get; private set; }
}
