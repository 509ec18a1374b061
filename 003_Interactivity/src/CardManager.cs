/*
 * Keeps one pool of reusable player card views per card prefab, hands cards out and takes them
 * back. Awake registers the single instance and lists the three prefabs. InitCardPools must finish
 * before SpawnCard is used: it builds the pools one after another and only then calls onComplete.
 * Every pool shares the same create, spawn and recycle handlers. These switch a card's canvas,
 * raycaster and view updating on while it is out of the pool and off while it is pooled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using dortelor.tech.ObjectPool;

public class CardManager : MonoBehaviour
{
    [SerializeField] private PlayerCardView PlayerCardLargePrefab = null;
    [SerializeField] private PlayerCardView PlayerCardMatchFlowPrefab = null;
    [SerializeField] private PlayerCardView PlayerCardMiniPrefab = null;

    /// <summary>
    /// Ordered Large, MatchFlow, Mini. SpawnCard casts the requested PrefabType to an index into
    /// this list, so this order decides which prefab each type gets.
    /// </summary>
    private List<PlayerCardView> _prefabs;

    private static CardManager _instance = null;
    public static CardManager Instance { get { return _instance; } }
    public static bool Initialized { get { return _instance != null; } }


    ///////////////////////////////////////////////////////////////////////////
    #region LIFETIME
    ///////////////////////////////////////////////////////////////////////////

    void Awake()
    {
        // A second CardManager fails this check. With assertions disabled it would simply replace
        // the stored instance.
        Debug.Assert(_instance == null);
        _instance = this;

        Debug.Assert(PlayerCardLargePrefab != null          , "Null player card");
        Debug.Assert(PlayerCardMatchFlowPrefab != null      , "Null player match flow card");
        Debug.Assert(PlayerCardMiniPrefab != null           , "Null player mini card");

        _prefabs = new List<PlayerCardView>() { PlayerCardLargePrefab, PlayerCardMatchFlowPrefab, PlayerCardMiniPrefab };
    }

    public IEnumerator InitCardPools(Action onComplete, dortelor.tech.hhDictionary<CardTypes.CardPrefabType, int> poolSizeDict)
    {
        // Needs exactly one pool size per prefab. The message reports 0 provided when the
        // dictionary is null.
        Debug.Assert(poolSizeDict != null && poolSizeDict.Count == _prefabs.Count, "Expected pool sizes for " + _prefabs.Count +
                                                                                    " prefabs, but only " + (poolSizeDict != null ? poolSizeDict.Count : 0) + " provided!");

        PlayerCardView cardToCache = PlayerCardLargePrefab;
        dortelor.tech.ObjectPool.ObjectPool.LifetimeRules poolRules = new dortelor.tech.ObjectPool.ObjectPool.LifetimeRules();
        poolRules.poolSize = poolSizeDict[CardTypes.CardPrefabType.Large];
        poolRules.spawnAsActive = true;
        poolRules.poolAsActive = true;
        poolRules.prefabOnCreate = OnCreate;
        poolRules.prefabOnSpawn = OnSpawn;
        poolRules.prefabOnRecycle = OnRecycle;
        // Waits until the large-card pool is fully created before building the next one, so the
        // three pools are made strictly one at a time.
        yield return StartCoroutine(dortelor.tech.ObjectPool.ObjectPool.CreatePoolAsync(cardToCache, poolRules));

        cardToCache = PlayerCardMatchFlowPrefab;
        poolRules = new dortelor.tech.ObjectPool.ObjectPool.LifetimeRules();
        poolRules.poolSize = poolSizeDict[CardTypes.CardPrefabType.MatchFlow];
        poolRules.spawnAsActive = true;
        poolRules.poolAsActive = true;
        poolRules.prefabOnCreate = OnCreate;
        poolRules.prefabOnSpawn = OnSpawn;
        poolRules.prefabOnRecycle = OnRecycle;
        yield return StartCoroutine(dortelor.tech.ObjectPool.ObjectPool.CreatePoolAsync(cardToCache, poolRules));

        cardToCache = PlayerCardMiniPrefab;
        poolRules = new dortelor.tech.ObjectPool.ObjectPool.LifetimeRules();
        poolRules.poolSize = poolSizeDict[CardTypes.CardPrefabType.Mini];
        poolRules.spawnAsActive = true;
        poolRules.poolAsActive = true;
        poolRules.prefabOnCreate = OnCreate;
        poolRules.prefabOnSpawn = OnSpawn;
        poolRules.prefabOnRecycle = OnRecycle;
        yield return StartCoroutine(dortelor.tech.ObjectPool.ObjectPool.CreatePoolAsync(cardToCache, poolRules));

        // Reached only after all three pools exist. A null callback is skipped.
        if (onComplete != null)
        {
            onComplete();
        }
    }
    #endregion

    #region SPAWN / RECYCLE FUNCTIONS

    public PlayerCardView SpawnCard(ZendaTro.PlayerData pData, CardTypes.CardInitParams initParams)
    {
        Debug.Assert(initParams != null, "No Init Params passed to CardManager::SpawnCard!");

        // The cast PrefabType picks the prefab, so a value outside 0 to 2 throws on the list
        // index. The spawned card is filled with the player data before it is returned.
        PlayerCardView card = _prefabs[(int)(initParams.PrefabType)].Spawn();
        card.UpdateView(pData, initParams);
        return card;
    }

    IEnumerator RefreshAllCoroutine()
    {
        // Refreshes each entry of the prefab list, yielding a frame between entries.
        foreach(PlayerCardView card in _prefabs)
        {
            card.ForceRefresh();
            yield return 0;
        }
    }

    /// <summary>
    /// There's a default prefab for each of the card view types (i.e. PlayerCardView and PlayerCardLargeView). When pooled, cards
    /// will be created with the appopriate prefab template.
    /// </summary>
    public void ReturnCard(PlayerCardView card)
    {
        // Reset runs before Recycle, so the card is cleared while it is still out of the pool.
        card.Reset();
        card.Recycle();
    }
    #endregion

    #region POOLED PREFAB HANDLERS
    /// <summary>
    /// Each new pooled instance starts with its canvas hidden and view updates off until it is
    /// spawned.
    /// </summary>
    void OnCreate(Component card)
    {
        UpdateCanvasEnabledState(card, false);
        ((PlayerCardView)card).EnableViewUpdate(false);
    }

    void OnSpawn(Component card)
    {
        UpdateCanvasEnabledState(card, true);

        // Make sure we're in the right hierarchy
        RectTransform cardTransform = card.gameObject.RectTransform();
        // Puts the card at its parent's origin with no rotation and unit scale. This undoes any
        // placement left from an earlier use.
        cardTransform.anchoredPosition3D = Vector3.zero;
        cardTransform.localRotation = Quaternion.identity;
        cardTransform.localScale = Vector3.one;

        PlayerCardView playerCard = (PlayerCardView)card;
        playerCard.AttemptSetLoadingSprite();
        playerCard.EnableViewUpdate(true);
        playerCard.EnableStatAnimators(true);
    }

    /// <summary>
    /// Mirror of OnSpawn: hides the card and stops view updates and stat animators while it sits in
    /// the pool.
    /// </summary>
    void OnRecycle(Component card)
    {
        UpdateCanvasEnabledState(card, false);

        PlayerCardView playerCard = (PlayerCardView)card;
        playerCard.DisableView();
        playerCard.EnableViewUpdate(false);
        playerCard.EnableStatAnimators(false);
    }

    /// <summary>
    /// Either component may be missing, so each is toggled only if present. A null card is ignored.
    /// </summary>
    void UpdateCanvasEnabledState(Component card, bool isEnabled)
    {
        if(card != null)
        {
            Canvas canvas = card.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.enabled = isEnabled;
            }

            GraphicRaycaster raycaster = card.GetComponent<GraphicRaycaster>();
            if(raycaster != null)
            {
                raycaster.enabled = isEnabled;
            }
        }
    }
    #endregion
}
