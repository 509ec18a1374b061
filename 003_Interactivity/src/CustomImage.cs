using UnityEngine.UI;

// Token: 0x0200041A RID: 1050
public class CustomImage : Image
{
	// Token: 0x060017EF RID: 6127 RVA: 0x000BAD12 File Offset: 0x000B9112
	protected override void OnTransformParentChanged()
	{
		// While BlockEvents is set, parent and size changes skip the base image handling, so
		// layout and rebuilds are not triggered for them.
		if (!this.BlockEvents)
		{
			base.OnTransformParentChanged();
		}
	}

	// Token: 0x060017F0 RID: 6128 RVA: 0x000BAD27 File Offset: 0x000B9127
	protected override void OnBeforeTransformParentChanged()
	{
		if (!this.BlockEvents)
		{
			base.OnBeforeTransformParentChanged();
		}
	}

	// Token: 0x060017F1 RID: 6129 RVA: 0x000BAD3C File Offset: 0x000B913C
	protected override void OnRectTransformDimensionsChange()
	{
		if (!this.BlockEvents)
		{
			base.OnRectTransformDimensionsChange();
		}
	}

	// Token: 0x040012E2 RID: 4834
	public bool BlockEvents;
}
