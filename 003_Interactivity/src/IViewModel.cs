using UnityEngine;

/// <summary>
/// Declares a view model set up from a model of type T, cleared, and told of scene events.
/// </summary>
public interface IViewModel<T>
{
  void Setup(T model);
  void Clear();

  void OnTransitionInComplete();
  void OnSceneBecameVisible();
}
