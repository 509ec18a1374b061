using System;
using System.Collections.Generic;

// Token: 0x020008CF RID: 2255
public class CommonOverlayVisibility<T> : ICommonOverlayVisibility where T : UIOverlay
{
	// Token: 0x060030A0 RID: 12448 RVA: 0x001478CE File Offset: 0x00145CCE
	public CommonOverlayVisibility(List<Scenes> hideList, Action showCB, Action hideCB)
	{
		// The starting visibility comes from whether the overlay scene is active now, so
		// ScreenManager must be set up before this constructor runs.
		this._visible = this.GetVisible();
		this._hideList = hideList;
		this._showCB = showCB;
		this._hideCB = hideCB;
	}

	// Token: 0x060030A1 RID: 12449 RVA: 0x00147900 File Offset: 0x00145D00
	public bool GetVisible()
	{
		Debug.Assert(ScreenManager.Initialized);
		ScreenManager instance = ScreenManager.Instance;
		Scenes scene = instance.GetScene(typeof(T));
		return instance.GetIsSceneActive(scene);
	}

	// Token: 0x060030A2 RID: 12450 RVA: 0x00147930 File Offset: 0x00145D30
	public void SetVisible(Scenes scene)
	{
		Debug.Assert(ScreenManager.Initialized);
		ScreenManager instance = ScreenManager.Instance;
		// Overlay scenes are ignored, so showing one overlay never hides or shows this one.
		if (instance.IsOverlay(scene))
		{
			return;
		}
		// The overlay shows on any scene not in the hide list, and the callbacks only run on an
		// actual change of visibility.
		bool flag = !this._hideList.Contains(scene);
		if (flag == this._visible)
		{
			return;
		}
		this._visible = flag;
		if (flag)
		{
			// Add keeps the current screen under the overlay instead of replacing it.
			instance.ShowScreen<T>("Default_In", "Default_Out", null, true, false, PreviousScreenBehaviour.Add);
			if (this._showCB != null)
			{
				this._showCB();
			}
		}
		else
		{
			instance.HideOverlay<T>("Default_Out", null);
			if (this._hideCB != null)
			{
				this._hideCB();
			}
		}
	}

	// Token: 0x060030A3 RID: 12451 RVA: 0x001479D6 File Offset: 0x00145DD6
	public bool GetIsHidden(Scenes scene)
	{
		// A null list counts as hiding on no scene here, but SetVisible and UpdateHideList need a
		// non-null list.
		return this._hideList != null && this._hideList.Contains(scene);
	}

	// Token: 0x060030A4 RID: 12452 RVA: 0x001479EE File Offset: 0x00145DEE
	public void UpdateHideList(Scenes scene, bool addScene)
	{
		// Adding or removing is idempotent, so the list never holds a scene twice. The list is
		// shared with the caller who passed it in.
		if (addScene && !this._hideList.Contains(scene))
		{
			this._hideList.Add(scene);
		}
		if (!addScene && this._hideList.Contains(scene))
		{
			this._hideList.Remove(scene);
		}
	}

	// Token: 0x04002779 RID: 10105
	private List<Scenes> _hideList;

	// Token: 0x0400277A RID: 10106
	private Action _showCB;

	// Token: 0x0400277B RID: 10107
	private Action _hideCB;

	// Token: 0x0400277C RID: 10108
	private bool _visible;
}
