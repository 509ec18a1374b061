/// <summary>
/// Declares per-scene visibility for a shared overlay, with a list of scenes that hide it.
/// </summary>
public interface ICommonOverlayVisibility
{
  void SetVisible(Scenes scene);
  bool GetVisible();
  bool GetIsHidden(Scenes scene);
  void UpdateHideList(Scenes scene, bool addScene);
}
