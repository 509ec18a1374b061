/*
 * Names the two hide modes for a prefab: open or closed.
 */
namespace PrefabEvolution
{
  public enum PrefabHideMode
  {
    Open,
    Closed
  }
}
