using System;
using TMPro;
using UnityEngine;

// Token: 0x020008C2 RID: 2242
public abstract class ViewModelBase<T> : MonoBehaviour, IViewModel<T>
{
	// Token: 0x06002FEE RID: 12270 RVA: 0x00144F0E File Offset: 0x0014330E
	public virtual void Setup(T model)
	{
		// Derived Setup methods call this first so Model is set before they read it.
		this.Model = model;
	}

	// Token: 0x06002FEF RID: 12271 RVA: 0x00144F18 File Offset: 0x00143318
	protected void SetText(TextMeshProUGUI mesh, int num)
	{
		this.SetText(mesh, num.ToString());
	}

	// Token: 0x06002FF0 RID: 12272 RVA: 0x00144F27 File Offset: 0x00143327
	protected void SetText(TextMeshProUGUI mesh, DateTime dateTime)
	{
		this.SetText(mesh, dateTime.ToString());
	}

	// Token: 0x06002FF1 RID: 12273 RVA: 0x00144F38 File Offset: 0x00143338
	protected void SetText(TextMeshProUGUI mesh, string text)
	{
		// A null mesh is skipped, so optional text fields can be left unassigned in the inspector.
		if (mesh != null)
		{
			mesh.text = text;
		}
	}

	// Token: 0x06002FF2 RID: 12274 RVA: 0x00144F50 File Offset: 0x00143350
	protected void SetActiveState(GameObject go, bool value)
	{
		// SetActive is only called on a real change, and a null object is ignored.
		if (go != null && go.activeSelf != value)
		{
			go.SetActive(value);
		}
	}

	// Token: 0x06002FF3 RID: 12275 RVA: 0x00011DDB File Offset: 0x000101DB
	public virtual void Clear()
	{
	}

	// Token: 0x06002FF4 RID: 12276 RVA: 0x00011DDB File Offset: 0x000101DB
	public virtual void OnTransitionInComplete()
	{
	}

	// Token: 0x06002FF5 RID: 12277 RVA: 0x00011DDB File Offset: 0x000101DB
	public virtual void OnSceneBecameVisible()
	{
	}

	// Token: 0x04002725 RID: 10021
	protected T Model;
}
