/*
 * Scrolls items from an IScrollerDataSource along one axis and snaps a highlighted item to an
 * anchor point in the view. Initialize builds a new content object sized for every item plus one
 * view length, and CreateMarkerItems records each item's centre in content space. UpdateItems runs
 * on every scroll change, fetching items only while they overlap the view and dropping them when
 * they leave. LateUpdate lets ScrollRect move the content and highlights the displayed item
 * nearest the anchor. Once speed drops below a threshold it eases that item onto the anchor, and
 * breadcrumbs follow the highlight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// After inheriting from this class, attach this script to an object with both a Scroll Rect and a Rect Transform component.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class Scroller : ScrollRect
{
  #region Serialized
  /// <summary>
  /// Gap between neighbouring items, not added before the first or after the last.
  /// </summary>
  [SerializeField]
  protected float itemSpacing = 0f;


  /// <summary>
  /// Used by UpdateSeekPosition to clamp the target so the list's ends stop at the view's edges
  /// instead of reaching the anchor point.
  /// </summary>
  [Tooltip("Will attempt to scroll only to the edge of the list.")]
  [SerializeField]
  protected bool scrollToEdge = false;


  /// <summary>
  /// Once speed on the scroll axis drops below this, LateUpdate cancels inertia and eases to the
  /// highlighted item.
  /// </summary>
  [SerializeField]
  protected float velocitySnapThreshold = 1000.0f;


  /// <summary>
  /// Fraction of the snap path covered per second of unscaled time.
  /// </summary>
  [SerializeField]
  protected float snapSpeed = 5.0f;


  /// <summary>
  /// Where the highlighted item comes to rest across the view, from 0 at the left edge to 1 at the
  /// right.
  /// </summary>
  [SerializeField]
  protected float horizontalAnchor = 0.5f;


  /// <summary>
  /// Same as horizontalAnchor for vertical lists, from the bottom edge (0) to the top (1).
  /// </summary>
  [SerializeField]
  protected float verticalAnchor = 0.5f;


  /// <summary>
  /// Minimum release speed for OnEndDrag to treat a short drag as a one-item flick.
  /// </summary>
  [SerializeField]
  protected float flickVelocity = 100f;
  #endregion

  #region Public
  [HideInInspector]
  public bool Interactable = true;
  #endregion
  #region Protected
  // Data
  protected IScrollerDataSource dataSource;
  // Events
  public UnityEvent OnHighlightItem;
  // Internal State
  protected GameObject contentsObject;
  /// <summary>
  /// Items currently active in the view, keyed by data index.
  /// </summary>
  protected Dictionary<int, ScrollItemBehavior> displayedItems = new Dictionary<int, ScrollItemBehavior>();
  /// <summary>
  /// Centre of each item in content space, one per data item.
  /// </summary>
  protected List<Vector3> itemPositions;
  protected int highlightedIndex = 0;
  /// <summary>
  /// Index the current seek target was computed for; -1 means none.
  /// </summary>
  protected int seekIndex = -1;
  protected bool dragging = false;
  /// <summary>
  /// Summed item sizes plus spacing; these feed the scrollToEdge limits.
  /// </summary>
  protected float viewWidth = 0f;
  protected float viewHeight = 0f;
  protected float viewOffset = 0f;
  protected bool initialized = false;
  /// <summary>
  /// Content position the current ease began from; progress is measured between it and seekPositon.
  /// </summary>
  protected Vector3 startPosition;
  protected Vector3 seekPositon;
  #endregion
    bool verticalForce = false;
  #region Public Accessors

  public int HighlightedIndex
  {
    get
    {
      return highlightedIndex;
    }
  }


  public IEnumerable<ScrollItemBehavior> DisplayedItems
  {
    get
    {
      return displayedItems.Values;
    }
  }


  /// <summary>
  /// Null when the highlighted index is not among the displayed items.
  /// </summary>
  public GameObject HighlightedItem
  {
    get
    {
      return displayedItems.ContainsKey(highlightedIndex) ?
        displayedItems[highlightedIndex].gameObject :
        null;
    }
  }
  #endregion

  #region Public Scroller Methods
  /// <summary>
  /// Without a DataSourceBehaviour on this object no list is built, yet the value-changed listener
  /// is still added; OnValueChanged then waits for Initialize.
  /// </summary>
  public void OnFirstTimeInitialize()
  {
    DataSourceBehaviour component = GetComponent<DataSourceBehaviour>();
    if (component != null)
    {
      // Make sure the data source is up and running.
      if (!component.Initialized)
      {
        component.Initialize();
      }
      // Save reference and load the list!
      dataSource = component;
      Initialize();
    }

    // Add listener to catch events fired by the scroll rect.
    onValueChanged.AddListener(OnValueChanged);
  }

  /// <summary>
  /// Initializes the Scroller using an IScrollerDataSource set from Unity.
  /// </summary>
  public virtual void Initialize()
  {
    var dsd = this.dataSource.GetItem(0);
    var item = dsd.GetComponent<RectTransform>();
    Initialize(this.dataSource, 0);
	}

	/// <summary>
	/// Initializes the Scroller using an IScrollerDataSource directly. Useful for scrolling other lists through the same code base.
	/// </summary>
	/// <param name="dataSource">IScrollerDataSource object.</param>
	/// <param name="initialIndex">Zero based initial index.</param>
	public virtual void Initialize(IScrollerDataSource dataSource, int initialIndex, bool forceReparent = false)
  {
    // Once set, verticalForce makes UpdateItems treat every item as visible; Terminate does not
    // clear it.
    if (vertical)
      verticalForce = true;
		// Save reference to new data source.
		this.dataSource = dataSource;
    // Create content container.
    if (contentsObject != null)
    {
      // Destroying the previous container also destroys whatever is still parented to it.
      Destroy(contentsObject);
    }
    contentsObject = new GameObject("Contents", typeof(RectTransform));
    contentsObject.layer = LayerMask.NameToLayer("UI");
    content = contentsObject.RectTransform();

    #region Content Sizing
    // Add up the widths of all the items as well as the spacing between.
    BreadcrumbItemBehaviour[] breadcrumbs = dataSource.GetBreadcrumbItems();
    bool areBreadcrumbsInUse = breadcrumbs != null;

    float largestItemHeight = 0f;
    float largestItemWidth = 0f;

    // Gather all sizes
    for (int i = 0; i < dataSource.GetItemCount(); i++)
    {
      Vector2 dimensions = dataSource.GetItemSize(i);
      // These totals are added to rather than reset here, so Terminate must run between
      // initializations. Widths 100, 200, 100 with spacing 10 give 420.
      viewWidth += dimensions.x + (i == 0 ? 0f : itemSpacing);
      viewHeight += dimensions.y + (i == 0 ? 0f : itemSpacing);

      if (dimensions.y > largestItemHeight)
      {
        largestItemHeight = dimensions.y;
      }
      if (dimensions.x > largestItemWidth)
      {
        largestItemWidth = dimensions.x;
      }

      // Each breadcrumb within the item count gets its index and a callback that scrolls to it.
      if (breadcrumbs != null && i < breadcrumbs.Length)
      {
        breadcrumbs[i].Set(i, BreadcrumbScrollToIndex);
      }

      
    }


    // Set the size of the content.
    RectTransform contentsTransform = content.GetComponent<RectTransform>();
    int count = dataSource.GetItemCount();
    RectTransform rectTransform = (RectTransform)transform;
    Vector2 size = Vector2.zero;

    if (horizontal)
    {
      // Equals view size times the anchor: an 800-wide view at anchor 0.5 gives 400, the distance
      // of the first marker from the content's leading edge.
      viewOffset = rectTransform.rect.width / (1f / horizontalAnchor);
      // One extra view length leaves room before the first item and after the last; with the
      // numbers above the content is 420 + 800 = 1220 wide and as tall as the tallest item.
      size = new Vector2(viewWidth + rectTransform.rect.width, largestItemHeight);
    }
    else if (vertical)
    {
      viewOffset = rectTransform.rect.height / (1f / verticalAnchor);
      size = new Vector2(largestItemWidth, viewHeight + rectTransform.rect.height);
    }

		contentsTransform.SetParent(transform, false);
		contentsTransform.anchoredPosition3D = Vector3.zero;
	 	contentsTransform.sizeDelta = size ;

		content = contentsTransform;
    #endregion

    // Markers must be built after the content size is set, since they start from content.rect.
    CreateMarkerItems();
    initialized = true;

    // Set the current indicies, missing values will be filled in when needed during "UpdateItems()".
    ScrollToIndex(initialIndex, true);
    // ScrollToIndex places only items that UpdateItems treats as visible; forceReparent also
    // parents and places every item at its marker.
    if (forceReparent)
    {
      for (int i = 0; i < dataSource.GetItemCount(); i++)
      {
        ScrollItemBehavior item = dataSource.GetItem(i);
        RectTransform rect = item.GetComponent<RectTransform>();
        if (rect.parent != content.transform)
        {
          rect.SetParent(content.transform, false);
        }
        rect.anchoredPosition3D = itemPositions[i];
      }
    }
  }

  /// <summary>
  /// Clears bookkeeping without deactivating displayed items; seekIndex -1 makes the next
  /// ScrollToIndex rebuild its seek target even for the same index.
  /// </summary>
  public virtual void Terminate()
  {
    displayedItems.Clear();
    itemPositions = null;
    initialized = false;
    viewWidth = 0f;
    viewHeight = 0f;
    seekIndex = -1;
    if (dataSource != null)
    {
      dataSource.DestroyBreadcrumbItems();
    }
  }

  /// <summary>
  /// Moves the Scroller to the location of an item.
  /// </summary>
  /// <param name="index">Zero based index of item to move content to.</param>
  public void ScrollToIndex(int index, bool instant = false)
  {
    // Inertia stops first so LateUpdate cannot carry the content away, and highlightedIndex must
    // be set before UpdateSeekPosition reads it; if it already equals seekIndex, the old seek
    // target is kept.
    StopMovement();
    highlightedIndex = index;
    UpdateSeekPosition();
    UpdateContentPosition(instant);
    UpdateItems();
    OnHighlightedItemChanged();
  }

  /// <summary>
  /// A breadcrumb tap on the already highlighted item does nothing, not even haptics.
  /// </summary>
  private void BreadcrumbScrollToIndex(int index)
  {
    if (highlightedIndex != index)
    {
      ScrollToIndex(index);
      BreadcrumbItemBehaviour.TryHaptics();
    }
  }

  public void TrySetupBreadcrumbCards()
  {
    BreadcrumbItemBehaviour[] breadcrumbs = dataSource.GetBreadcrumbItems();
    if (breadcrumbs != null)
    {
      for (int i = 0; i < breadcrumbs.Length; ++i)
      {
        breadcrumbs[i].TrySetupCard();
      }
    }
  }

  public void RemoveAllItems()
  {
    if (dataSource == null)
    {
      return;
    }
    // Runs from the last index down so each index stays valid as the data source shrinks.
    for (int i = dataSource.GetItemCount() - 1; i >= 0; i--)
    {
      RemoveItem(i);
    }
  }

  public void RemoveItem(int index)
  {
    // Size is read before removal, while index still refers to the removed item.
    Vector2 removedSize = dataSource.GetItemSize(index);
    dataSource.RemoveItem(index);
    RectTransform rectTransform = (RectTransform)transform;

    // Shrink the content by the removed item and its spacing.
    float removedExtent = 0f;
    // A 100-wide item with spacing 10 shrinks the content by 110.
    if (horizontal)
    {
      removedExtent = removedSize.x + itemSpacing;
      content.sizeDelta = new Vector2(content.sizeDelta.x - removedExtent, content.sizeDelta.y);
    }
    else if (vertical)
    {
      removedExtent = removedSize.y + itemSpacing;
      content.sizeDelta = new Vector2(content.sizeDelta.x, content.sizeDelta.y - removedExtent);
    }

    // Drop the last marker and shift the rest to the new content center.
    itemPositions.RemoveAt(itemPositions.Count - 1);
    // The content is sized about its centre, so shrinking moves its leading edge in by half the
    // removed extent (55 above); markers shift by that much and the last is dropped so their count
    // matches the items.
    for (int i = 0; i < itemPositions.Count; i++)
    {
      Vector3 position = itemPositions[i];
      if (horizontal)
      {
        position.x += removedExtent / 2f;
      }
      else if (vertical)
      {
        position.y += removedExtent / 2f;
      }
      itemPositions[i] = position;
    }

    if (displayedItems.ContainsKey(index))
    {
      DeactivateItem(index);
    }

    // Deactivate anything that is now past the end of the list.
    List<KeyValuePair<int, ScrollItemBehavior>> outOfRange = displayedItems.Where(x => x.Key >= dataSource.GetItemCount()).ToList();
    // Indices at or past the new count no longer exist; they are gathered into a list first
    // because DeactivateItem changes displayedItems.
    foreach (var kvp in outOfRange)
    {
      DeactivateItem(kvp.Key);
    }

    // Refresh the remaining items in place.
    foreach (var kvp in displayedItems)
    {
      // After the shift, remaining indices map to different data, so each displayed item is
      // refilled and moved to its marker.
      dataSource.UpdateItem(kvp.Key, kvp.Value);
      kvp.Value.GetComponent<RectTransform>().anchoredPosition3D = itemPositions[kvp.Key];
    }

    UpdateItems();
    // The highlight steps back by one whichever item was removed, never below 0: 3 becomes 2 and 0
    // stays 0.
    highlightedIndex = Mathf.Max(highlightedIndex - 1, 0);
    OnHighlightedItemChanged();
  }
  #endregion

  #region Protected Scroller Methods
  /// <summary>
  /// Creates marker objects for each data object to keep track of their positions.
  /// </summary>
  private void CreateMarkerItems()
  {
    // Markers are laid end to end from the content's leading edge plus viewOffset.
    int count = dataSource.GetItemCount();
    RectTransform rectTransform = (RectTransform)transform;

    itemPositions = new List<Vector3>(count);

    if (horizontal)
    {
      // Scroll left to right
      float xPosition = content.rect.xMin + viewOffset;
      Vector2 lastDimensions = Vector2.zero;
      for (int i = 0; i < count; i++)
      {
        Vector2 dimensions = dataSource.GetItemSize(i);
        // Each step adds half the previous and half the current size: content 1220 wide (xMin
        // -610), viewOffset 400, widths 100, 200, 100 and spacing 10 give centres -160, 0 and 160.
        xPosition += (lastDimensions.x / 2) + (dimensions.x / 2);
        itemPositions.Add(new Vector3(xPosition, 0f, 0f));
        xPosition += itemSpacing;
        lastDimensions = dimensions;
      }
    }
    else if (vertical)
    {
      // Scroll top to bottom
      float yPosition = content.rect.yMin + viewOffset;
      Vector2 lastDimensions = Vector2.zero;
      for (int i = 0; i < count; i++)
      {
        Vector2 dimensions = dataSource.GetItemSize(i);
        yPosition += (lastDimensions.y / 2) + (dimensions.y / 2);
        // Y is negated so later items lie further down.
        itemPositions.Add(new Vector3(0f, -yPosition, 0f));
        yPosition += itemSpacing;
        lastDimensions = dimensions;
      }
    }
  }

  /// <summary>
  /// Shifts a marker by the content offset to give the item's rectangle, centred on it, in this
  /// view's local space.
  /// </summary>
  Rect GetRelativeItemRect(Vector3 position, Vector2 size)
  {
    return Rect.MinMaxRect(
      position.x + content.anchoredPosition.x - (size.x / 2f),
      position.y + content.anchoredPosition.y - (size.y / 2f),
      position.x + content.anchoredPosition.x + (size.x / 2f),
      position.y + content.anchoredPosition.y + (size.y / 2f)
    );
  }

  Vector3 GetRelativeItemPosition(Vector3 itemPosition)
  {
    return itemPosition + content.anchoredPosition3D;
  }

  /// <summary>
  /// Marks the item inactive and forgets it; the item object is not destroyed.
  /// </summary>
  void DeactivateItem(int index)
  {
    if (displayedItems.ContainsKey(index))
    {
      displayedItems[index].ItemActive = false;
      displayedItems.Remove(index);
    }
  }

  /// <summary>
  /// Any overlap with the view's rect, however small, counts as visible.
  /// </summary>
  bool IsItemVisible(int index)
  {
    Rect me = GetComponent<RectTransform>().rect;
    Vector3 position = itemPositions[index];
    Vector2 size = dataSource.GetItemSize(index);
    Rect them = GetRelativeItemRect(position, size);
    return them.Overlaps(me);
  }

	protected void UpdateItems()
	{
		// Remove any items no longer visible, then continue onwards.
		int[] indiciesToRemove = displayedItems.Where(x => !IsItemVisible(x.Key)).Select(x => x.Key).ToArray();
		// Indices are copied to an array first because DeactivateItem removes from displayedItems,
		// which cannot change while being enumerated.
		foreach (int index in indiciesToRemove)
		{
			DeactivateItem(index);
		}

		Rect visible = GetComponent<RectTransform>().rect;
		// Every index is tested on each call; an item is fetched from the data source only when it
		// is not already displayed.
		for (int i = 0; i < dataSource.GetItemCount(); i++)
		{
			ScrollItemBehavior cell = displayedItems.ContainsKey(i) ? displayedItems[i] : null;
			Vector3 position = itemPositions[i];
			Vector2 size = dataSource.GetItemSize(i);
			Rect them = GetRelativeItemRect(position, size);

			if (them.Overlaps(visible) || verticalForce) // item is visible
			{
				// Add item if new
				if (cell == null)
				{
					cell = dataSource.GetItem(i);
				}

				// Safety, item could have been destroyed elsewhere!
				if (cell != null)
				{
					// Check if cell needs initialized
					if (!cell.ItemActive)
					{
						// Reparent
						RectTransform rectTransform = cell.GetComponent<RectTransform>();
						// Only items not yet active are reparented and positioned; an active item
						// keeps its place and moves with the content.
						if (rectTransform.parent != content.transform)
						{
							rectTransform.SetParent(content.transform, false);
						}

						// Position
						rectTransform.anchoredPosition = itemPositions[i];

						displayedItems[i] = cell;
						cell.ItemActive = true;
						OnItemBecameActive(cell);
					}

					// Let the Item know it's position percent
					float itemPositionPercent = 0f;
					if (horizontal)
					{
						// The centre's place across the view is divided by twice the anchor, so an
						// item on the anchor point reads 0.5: at anchor 0.25, a quarter across
						// gives 0.25 / 0.5 = 0.5, clamped to 0..1.
						itemPositionPercent = Mathf.Clamp(Mathf.InverseLerp(visible.xMin, visible.xMax, them.center.x) / (horizontalAnchor * 2), 0f, 1f);
					}
					else if (vertical)
					{
						itemPositionPercent = Mathf.Clamp(0f, Mathf.InverseLerp(visible.yMin, visible.yMax, them.center.y) / (verticalAnchor * 2), 1f);
					}

					cell.OnPositionChanged(itemPositionPercent);
				}
			}
		}
	}

  /// <summary>
  /// Guarded because the listener can exist before Initialize has built the markers.
  /// </summary>
  void OnValueChanged(Vector2 normalizedPosition)
  {
    if (initialized)
    {
      UpdateItems();
    }
  }

  public override void OnBeginDrag(PointerEventData eventData)
  {
    base.OnBeginDrag(eventData);
    // While dragging, LateUpdate keeps updating the highlight and skips snapping.
    dragging = true;
  }

  public override void OnEndDrag(PointerEventData eventData)
  {
    base.OnEndDrag(eventData);
    dragging = false;

    // Flicking custom logic for uniform width/height scrolling
    if (dataSource != null)
    {
      // Current position of the pointer
      Vector2 currentTouchPos;
      // Both points go into this view's local space so the drag distance is in the same units as
      // item sizes.
      RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, eventData.pressEventCamera, out currentTouchPos);

      // Position the pointer was last set active
      Vector2 startTouchPos;
      RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.pressPosition, eventData.pressEventCamera, out startTouchPos);
      

      Vector2 itemSize = dataSource.GetItemSize(highlightedIndex);

      if (horizontal)
      {
        float dragWindow = currentTouchPos.x - startTouchPos.x;
        // A fast short drag steps one item: with items 300 wide, a 100-unit drag above
        // flickVelocity qualifies, while a drag of 150 or more leaves the highlight to
        // UpdateHighlightedItem.
        if (Mathf.Abs(velocity.x) > flickVelocity && Mathf.Abs(dragWindow) < itemSize.x / 2 && dragWindow != 0f)
        {
          // Dragging left (negative) advances the index; the clamp keeps it within 0 to count - 1.
          int newItemIndex = dragWindow < 0 ? highlightedIndex + 1 : highlightedIndex - 1;
          ScrollToIndex(Mathf.Clamp(newItemIndex, 0, dataSource.GetItemCount() - 1));
        }
        else
        {
          // Without a flick the ease starts from where the drag left the content.
          startPosition = content.anchoredPosition3D;
        }
      }
      else if (vertical)
      {
        float dragWindow = currentTouchPos.y - startTouchPos.y;
        if (Mathf.Abs(velocity.y) > flickVelocity && Mathf.Abs(dragWindow) < itemSize.y / 2 && dragWindow != 0f)
        {
          // Items run downward, so an upward (positive) drag advances.
          int newItemIndex = dragWindow > 0 ? highlightedIndex + 1 : highlightedIndex - 1;
          ScrollToIndex(Mathf.Clamp(newItemIndex, 0, dataSource.GetItemCount() - 1));
        }
        else
        {
          startPosition = content.anchoredPosition3D;
        }
      }
    }
  }

  protected override void LateUpdate()
  {
    // Nothing runs, ScrollRect's own update included, in edit mode or before Initialize.
    if (Application.isPlaying && initialized)
    {
      base.LateUpdate();
      if (dragging || velocity != Vector2.zero)
      {
        // The highlight follows the content only while it is held or moving.
        UpdateHighlightedItem();
      }

      bool passedThreshold = false;
      if (horizontal)
      {
        passedThreshold = Mathf.Abs(velocity.x) < velocitySnapThreshold;
      }
      else if (vertical)
      {
        passedThreshold = Mathf.Abs(velocity.y) < velocitySnapThreshold;
      }

      // Update the seek position if we've passed the drag threshold.
      if (!dragging && passedThreshold)
      {
        // Below the threshold, remaining inertia is cancelled and the content eases one step per
        // frame toward the highlighted item; with neither axis enabled this never happens.
        StopMovement();
        UpdateSeekPosition();
        UpdateContentPosition(false);
      }
      OnLateUpdate();
    }
  }

  /// <summary>
  /// Seek the active item if it has changed.
  /// </summary>
  protected void UpdateSeekPosition()
  {
    // If something has changed!
    if (seekIndex != highlightedIndex)
    {
      // The seek target is rebuilt only when the highlight has changed since it was last computed.
      RectTransform rectTransform = (RectTransform)transform;
      Vector3 viewStart = Vector3.zero;
      if (horizontal)
      {
        // Anchor point in view space: an 800-wide view (xMin -400) gives 0 at anchor 0.5 and -200
        // at 0.25.
        viewStart = new Vector3(Mathf.Lerp(rectTransform.rect.xMin, rectTransform.rect.xMax, horizontalAnchor), 0f, 0f);
      }
      else if (vertical)
      {
        viewStart = new Vector3(0f, Mathf.Lerp(rectTransform.rect.yMin, rectTransform.rect.yMax, verticalAnchor), 0f);
      }

      Vector3 itemPosition = itemPositions[highlightedIndex];
      if (scrollToEdge)
      {
        if (horizontal)
        {
          // Limits are in content coordinates about its centre; for viewWidth 420 in an 800 view
          // both are 0, so every item targets 0 and a short list stays centred, while viewWidth
          // 2000 gives -600 to 600.
          float xMax = Mathf.Max((viewWidth / 2) - (rectTransform.rect.width / 2), 0f);
          float xMin = Mathf.Min((viewWidth / -2) + (rectTransform.rect.width / 2), 0f);
          if (itemPosition.x > xMax)
          {
            itemPosition = new Vector3(xMax, 0f);
          }
          else if (itemPosition.x < xMin)
          {
            itemPosition = new Vector3(xMin, 0f);
          }
        }
        else if (vertical)
        {
          float yMax = Mathf.Max((viewHeight / 2) - (rectTransform.rect.height / 2), 0f);
          float yMin = Mathf.Min((viewHeight / -2) + (rectTransform.rect.height / 2), 0f);
          if (itemPosition.y > yMax)
          {
            itemPosition = new Vector3(0f, yMax);
          }
          else if (itemPosition.y < yMin)
          {
            itemPosition = new Vector3(0f, yMin);
          }
        }
      }

      if (horizontal)
      {
        // Delta is how far the item's current view position sits from the anchor point;
        // subtracting it lands the item there, so marker 160 with content at 0 and anchor point 0
        // seeks -160.
        Vector3 delta = itemPosition + content.anchoredPosition3D - viewStart;
        startPosition = content.anchoredPosition3D;
        seekPositon = content.anchoredPosition3D - delta;
        seekIndex = highlightedIndex;
      }
      else if (vertical)
      {
        Vector3 delta = itemPosition + content.anchoredPosition3D - viewStart;
        startPosition = content.anchoredPosition3D;
        seekPositon = content.anchoredPosition3D - delta;
        seekIndex = highlightedIndex;
      }
    }
  }

  /// <summary>
  /// Move the content position toward the seek position, or snap to it when instant.
  /// </summary>
  protected void UpdateContentPosition(bool instant)
  {
    // Progress advances linearly, not by distance: snapSpeed 5 covers any path in about 0.2
    // seconds of unscaled time, so it also runs while time is scaled or paused.
    if (content.anchoredPosition3D != seekPositon)
    {
      if (instant)
      {
        content.anchoredPosition = seekPositon;
      }
      else if (horizontal)
      {
        // Progress is recovered from the current position, so no timer is kept: start 0, seek
        // -160, current -80 give 0.5, and a 0.02 s frame at snapSpeed 5 moves it to 0.6, or -96.
        float between = Mathf.InverseLerp(startPosition.x, seekPositon.x, content.anchoredPosition.x);
        between = Mathf.Clamp(between + Time.unscaledDeltaTime * snapSpeed, 0.0f, 1.0f);

        content.anchoredPosition = instant ? seekPositon : Vector3.Lerp(startPosition, seekPositon, between);
      }
      else if (vertical)
      {
        float between = Mathf.InverseLerp(startPosition.y, seekPositon.y, content.anchoredPosition.y);
        between = Mathf.Clamp(between + Time.unscaledDeltaTime * snapSpeed, 0.0f, 1.0f);

        content.anchoredPosition = instant ? seekPositon : Vector3.Lerp(startPosition, seekPositon, between);
      }
    }
  }

  /// <summary>
  /// Only displayed items are candidates, compared by the distance from the anchor point to their
  /// markers in view space; with none displayed the highlight stays.
  /// </summary>
  protected void UpdateHighlightedItem()
  {
    // Find item closest to the center.
    int newHighlightedIndex = highlightedIndex;
    float lowestDistance = float.MaxValue;
    RectTransform rectTransform = (RectTransform)transform;
    Vector3 viewCenter = Vector3.zero;

    if (horizontal)
    {
      viewCenter = new Vector2(Mathf.Lerp(rectTransform.rect.xMin, rectTransform.rect.xMax, horizontalAnchor), 0f);
    }
    else if (vertical)
    {
      viewCenter = new Vector3(0f, Mathf.Lerp(rectTransform.rect.yMin, rectTransform.rect.yMax, verticalAnchor), 0f);
    }

    foreach (var kvp in displayedItems)
    {
      if (kvp.Value != null)
      {
        Vector3 itemPosition = GetRelativeItemPosition(itemPositions[kvp.Key]);
        float distance = Vector3.Distance(viewCenter, itemPosition);
        if (Mathf.Abs(distance) < lowestDistance)
        {
          newHighlightedIndex = kvp.Key;
          lowestDistance = distance;
        }
      }
    }

    // Listeners and breadcrumbs are told only on an actual change.
    if (highlightedIndex != newHighlightedIndex)
    {
      highlightedIndex = newHighlightedIndex;
      OnHighlightedItemChanged();
    }
  }
  #endregion

  #region Events
  /// <summary>
  /// Subclass hook, called each time UpdateItems activates an item.
  /// </summary>
  protected virtual void OnItemBecameActive(ScrollItemBehavior item)
  {
  }

  protected virtual void OnHighlightedItemChanged()
  {
    // Also runs on every ScrollToIndex, even when the index is unchanged.
    OnHighlightItem.Invoke();

    BreadcrumbItemBehaviour[] breadcrumbs = dataSource.GetBreadcrumbItems();
    if (breadcrumbs != null)
    {
      for (int i = 0; i < breadcrumbs.Length; ++i)
      {
        // Only the breadcrumb at highlightedIndex is refreshed as selected; all others are
        // refreshed as not selected.
        breadcrumbs[i].Refresh(i == highlightedIndex);
      }
    }
  }

  /// <summary>
  /// Subclass hook, called at the end of each LateUpdate once initialized.
  /// </summary>
  protected virtual void OnLateUpdate() {}
  #endregion
}
