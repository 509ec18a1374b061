/*
 * Builds a scrolling list of item objects. Each model entry picks a prefab by index, and that
 * prefab is instantiated, set up with the entry's item and subscribed so that its selection is
 * re-raised through the scroller's own event. The object array goes to the Scroller inside a data
 * source that also carries the breadcrumb prefab and parent. Clear unsubscribes, clears and
 * destroys each object and then terminates the Scroller. Transition and visibility callbacks are
 * passed on to every item view model that is found.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollerItemViewModel<T> : ViewModelBase<T>
{
    public delegate void ItemSelectedHandler(T model);
    public event ItemSelectedHandler OnItemSelectedEvent;

    /// <summary>
    /// Raises selection with the Model that Setup stored on this item.
    /// </summary>
    public void OnItemSelected()
    {
        SelectItem(Model);
    }

    protected void SelectItem(T model)
    {
        // The event is null when nothing has subscribed, so the check keeps the call from
        // throwing.
        if (OnItemSelectedEvent != null)
        {
            OnItemSelectedEvent(model);
        }
    }
}

public class ScrollerViewModel<T> : ViewModelBase<IList<ScrollerViewModelItem<T>>>
{
    protected ScrollerDataSource ItemsDataSource;
    protected GameObject[] Items;

    [SerializeField]
    protected Scroller Scroller;
    [SerializeField]
    protected GameObject[] ItemPrefabs;
    [SerializeField]
    protected BreadcrumbItemBehaviour breadcrumbPrefab;
    [SerializeField]
    protected Transform breadcrumbParent;

    #region Events
    public delegate void ItemSelectedHandler(T model);
    public event ItemSelectedHandler OnItemSelectedEvent;
    #endregion

    /// <summary>
    /// initialIndex is passed to Scroller.Initialize as its starting item. A null model returns
    /// before Items is rebuilt, so Items keeps whatever it held before.
    /// </summary>
    public void Setup(IList<ScrollerViewModelItem<T>> model, int initialIndex)
    {
        //Setup the model
        base.Setup(model);

        if (Model == null) return;

        //Create the prefabs
        Items = new GameObject[Model.Count];
        for (int i = 0; i < Model.Count; i++)
        {
            // PrefabIndex must be a valid index into ItemPrefabs, or the array lookup throws.
            var itemPrefabIndex = Model[i].PrefabIndex;
            var prefab = ItemPrefabs[itemPrefabIndex];
            var card = (GameObject)Instantiate(prefab, new Vector3(0, -3000, 0), Quaternion.identity);
            var cardViewModel = card.GetComponent<ScrollerItemViewModel<T>>();
            // A prefab without an item view model is still stored in Items, but it gets no item
            // setup and no selection wiring.
            if (cardViewModel != null)
            {
                cardViewModel.Setup(Model[i].Item);
                // This subscription is removed in Clear before the object is destroyed, so a
                // destroyed card no longer forwards selections.
                cardViewModel.OnItemSelectedEvent += OnItemSelected;
            }

            Items[i] = card;
        }

        //Initialize the scroller
        Scroller.Initialize(new ScrollerDataSource(Items, breadcrumbPrefab, breadcrumbParent), initialIndex, false);
    }

    public override void Setup(IList<ScrollerViewModelItem<T>> model)
    {
        this.Setup(model, 0);
    }

    /// <summary>
    /// Items is set to null after the objects are destroyed, so the later transition and visibility
    /// callbacks skip their loops.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        //Remove all the prefabs
        if (Items != null)
        {
            foreach (var item in Items)
            {
                var cardViewModel = item.GetComponent<ScrollerItemViewModel<T>>();
                if (cardViewModel != null)
                {
                    cardViewModel.OnItemSelectedEvent -= OnItemSelected;
                    cardViewModel.Clear();
                }

                Destroy(item);
            }
        }

        Items = null;

        Scroller.Terminate();
    }

    /// <summary>
    /// Relays a card's selection to this scroller's subscribers, with the card's model unchanged.
    /// </summary>
    private void OnItemSelected(T model)
    {
        if (OnItemSelectedEvent != null)
        {
            OnItemSelectedEvent(model);
        }
    }

    /// <summary>
    /// Null entries and objects without an item view model are skipped.
    /// </summary>
    public override void OnTransitionInComplete()
    {
        if (Items != null)
        {
            foreach (var cardPosition in Items)
            {
                if (cardPosition != null)
                {
                    var cardViewModel = cardPosition.GetComponent<ScrollerItemViewModel<T>>();
                    if (cardViewModel != null)
                    {
                        cardViewModel.OnTransitionInComplete();
                    }
                }
            }
        }
    }

    public override void OnSceneBecameVisible()
    {
        if (Items != null)
        {
            foreach (var cardPosition in Items)
            {
                if (cardPosition != null)
                {
                    var cardViewModel = cardPosition.GetComponent<ScrollerItemViewModel<T>>();
                    if (cardViewModel != null)
                    {
                        cardViewModel.OnSceneBecameVisible();
                    }
                }
            }
        }
    }
}

/// <summary>
/// One list entry: the model handed to the card and the index into ItemPrefabs of the prefab to
/// build it from.
/// </summary>
public class ScrollerViewModelItem<T>
{
    public T Item;
    public int PrefabIndex;
}
