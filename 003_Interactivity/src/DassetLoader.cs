/*
 * Loads resources for a screen while that screen is showing and releases them when it leaves.
 * Awake finds the owning screen from the nearest ancestor named "Root_" plus a screen name. It
 * collects the fields marked with DynamicAsset on this object's components and subscribes to
 * screen transition events. When the owning screen starts transitioning in, LoadObjects
 * instantiates the prefabs in assetPaths and fills each marked field. When it finishes
 * transitioning out, UnLoadObjects nulls those fields, destroys the instances it created and lets
 * Resources drop unused assets.
 */
using dalnevex.soccer;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Deactivates its own GameObject as soon as it wakes.
/// </summary>
public class DisableOnWake : MonoBehaviour
{
  void Awake()
  {
    gameObject.SetActive(false);
  }
}

public class DynamicAssetLoader : MonoBehaviour
{
  public event Action<GameObject> OnGameObjectLoaded;
  public event Action<UnityEngine.Object> OnAssetLoaded;

  /// <summary>
  /// Every instance created by LoadObjects, kept so UnLoadObjects can destroy them.
  /// </summary>
  List<UnityEngine.Object> _loadedObjects;
  Scenes _parentScene;
  [SerializeField]
  string[] assetPaths;

  /// <summary>
  /// Pairs a field with the component it belongs to; as a struct key it compares by both values, so
  /// the same field on two components gives two entries.
  /// </summary>
  private struct MemberAsset
  {
    public FieldInfo field;
    public object instance;
  }
  Dictionary<MemberAsset, DynamicAsset> _memberAssets;

  void Awake()
  {
    _loadedObjects = new List<UnityEngine.Object>();
    _memberAssets = new Dictionary<MemberAsset, DynamicAsset>();

    // get the owwing screen
    Transform obj = gameObject.transform;
    while (obj != null && !obj.name.StartsWith("Root_"))
      obj = obj.parent;

    string screenName = string.Empty;
    // if we have a parent root
    if (obj != null)
      // get screen name
      screenName = obj.name.Substring(5);

    // With no "Root_" ancestor the name stays empty, and Enum.Parse throws on an empty or unknown
    // name, so the text after the five-character prefix must name a Scenes value.
    _parentScene = (Scenes)Enum.Parse(typeof(Scenes), screenName);


    // parse members for dasset attrib
    foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
    {
      // Static and private fields are included too; reflection ignores the instance argument when
      // setting a static field.
      FieldInfo[] fi = mb.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
      foreach (var field in fi)
      {
        object[] attributes = field.GetCustomAttributes(typeof(DynamicAsset), false);
        foreach (var attrib in attributes)
        {
          MemberAsset m = new MemberAsset();
          m.field = field;
          m.instance = mb;
          // A field carrying several DynamicAsset attributes keeps only the last one.
          _memberAssets[m] = (DynamicAsset)attrib;
        }
      }
    }

    // register for events
    EventManager.AddListener<ScreenEvent.TransitionOutComplete>(OnScreenTransitionOutComplete);
    EventManager.AddListener<ScreenEvent.TransitionInStart>(OnScreenTransitionInStart);

    // If this screen is already current, its TransitionInStart has already gone out, so loading is
    // started directly with a built event.
    if (ScreenManager.Initialized &&
        ScreenManager.Instance.CurrentScreen == _parentScene)
    {
      OnScreenTransitionInStart(new ScreenEvent.ScreenEvent { id = _parentScene }, null);
    }
  }

  void OnDestroy()
  {
    EventManager.RemoveListener<ScreenEvent.TransitionOutComplete>(OnScreenTransitionOutComplete);
    EventManager.RemoveListener<ScreenEvent.TransitionInStart>(OnScreenTransitionInStart);
  }

  /// <summary>
  /// Only the owning screen's transitions trigger unloading; all others are ignored.
  /// </summary>
  void OnScreenTransitionOutComplete(ScreenEvent.ScreenEvent evt, object target)
  {
    if (evt.id == _parentScene)
    {
      UnLoadObjects();
    }
  }

  public void OnScreenTransitionInStart(ScreenEvent.ScreenEvent evt, object target)
  {
    if (evt.id == _parentScene)
    {
      LoadObjects();
    }
  }

  void LoadObjects()
  {
    // load additional gameobjects
    foreach (var path in assetPaths)
    {
      // The prefab is copied so the copy can be destroyed on unload; parenting with false keeps
      // its local layout, and copying the name drops Unity's "(Clone)" suffix.
      var go = Resources.Load<GameObject>(path);
      var go2 = UnityEngine.Object.Instantiate(go) as GameObject;
      go2.transform.SetParent(gameObject.transform, false);
      go2.name = go.name;
      if (OnGameObjectLoaded != null)
        OnGameObjectLoaded(go2);
      _loadedObjects.Add(go2);
    }

    // parse dasset menbers
    foreach (var memberasset in _memberAssets)
    {
      UnityEngine.Object asset = Resources.Load(memberasset.Value.assetPath);
      Debug.Assert(asset != null, "Failed to dynamically load: " + memberasset.Value.assetPath);
      // Component-typed fields get a fresh prefab instance and its component of that type; any
      // other field type receives the loaded asset itself.
      if (typeof(MonoBehaviour).IsAssignableFrom(memberasset.Key.field.FieldType))
      {
        // gameobject, create a duplicate and assign to member
        GameObject go = UnityEngine.Object.Instantiate(asset) as GameObject;

        // An empty childPath parents to this object; otherwise the path is looked up below it with
        // Transform.Find.
        go.transform.SetParent(memberasset.Value.childPath == string.Empty ? gameObject.transform : gameObject.transform.Find(memberasset.Value.childPath), false);

        go.name = asset.name;
        _loadedObjects.Add(go);

        // If the instance has no component of the field's type, null is stored.
        MonoBehaviour b = go.GetComponent(memberasset.Key.field.FieldType) as MonoBehaviour;
        memberasset.Key.field.SetValue(memberasset.Key.instance, b);
        if (OnGameObjectLoaded != null)
          OnGameObjectLoaded(go);
      }
      else
      {
        memberasset.Key.field.SetValue(memberasset.Key.instance, asset);
        if (OnAssetLoaded != null)
          OnAssetLoaded(asset);
      }
    }
  }

  /// <summary>
  /// Fields are cleared first so the assets they held are no longer referenced when
  /// UnloadUnusedAssets runs.
  /// </summary>
  void UnLoadObjects()
  {
    // assign null to members
    foreach (var memberasset in _memberAssets)
    {
      memberasset.Key.field.SetValue(memberasset.Key.instance, null);
    }

    // destroy loaded objects
    while (_loadedObjects.Count > 0)
    {
      // Entries are taken from the front until none remain, leaving the list empty for the next
      // load.
      UnityEngine.Object asset = _loadedObjects[0];
      _loadedObjects.RemoveAt(0);
      GameObject.Destroy(asset);
    }

    // release loaded asset
    Resources.UnloadUnusedAssets();
  }
}
