/*
 * StoreOfferScrollerViewModel is an empty scroller view model over IStoreOffer, and
 * StoreOfferSpotViewModel fills serialized spot objects with the contents of a GeneralReward.
 * Setup runs GenerateRewards, which counts the rewards, asserts there are enough spots, and then
 * either shows one card pack on the first spot and stops, or fills spots in order: premium
 * currency, standard currency, template cards, then player cards. Each reward takes the next spot.
 * Every object switched on is recorded in _RecycleActives, and every docked card proxy in
 * _CardProxies, so Clear can return the docked cards and hide those objects before the spots are
 * reused.
 */
using UnityEngine;
using TMPro;
using ZendaTro;
using ClientInterfaces;

public class StoreOfferScrollerViewModel : ScrollerViewModel<ClientInterfaces.IStoreOffer>
{

}
public class StoreOfferSpotViewModel : ViewModelBase<GeneralReward>
{

    /// <summary>
    /// Spots are filled from index 0 upward. Non-bundle rewards read a TournamentRewardSpot
    /// component from each spot, and a bundle reads a child named GO_CardPack under the first spot.
    /// </summary>
    [SerializeField]
    private GameObject[] Spots;

    /// <summary>
    /// Proxies holding docked cards. The list is created only when a card reward is shown, so it
    /// stays null until then.
    /// </summary>
    private System.Collections.Generic.List<CardProxy> _CardProxies;
    /// <summary>
    /// Objects that GenerateRewards switched on, which Clear switches off again.
    /// </summary>
    System.Collections.Generic.List<GameObject> _RecycleActives = new System.Collections.Generic.List<GameObject>();

    public override void Setup(GeneralReward model)
    {
        // The base call runs first so that Model holds the new reward before GenerateRewards reads
        // it.
        base.Setup(model);
        GenerateRewards();
    }

    public override void Clear()
    {
        base.Clear();
        // This is null when no card reward has been shown since the view model was created.
        if (_CardProxies != null)
        {
            foreach (CardProxy CardProxy in _CardProxies)
            {
                // Each docked card is handed back before the list is emptied, so a reused spot
                // does not keep the old card.
                CardProxy.ReturnDockedCardToManager();
            }
            _CardProxies.Clear();
        }
        foreach (GameObject go in _RecycleActives)
        {
            go.SetActive(false);
        }
    }

    private void GenerateRewards()
    {
        //Generate the current number of rewards
        var spotCount = GetNumOfRewards(Model);

        //We only care if we have added the spots!
        //Make sure you have added all your spots
        if (Spots != null)
        {
            //If you have less spots than required then print an error!
            Debug.Assert(Spots.Length >= spotCount, "Not enough spots to show all the rewards in this offer");

            // The next free spot. For example, premium 10, standard 0 and two template cards put
            // premium on spot 0 and the cards on spots 1 and 2.
            var spotIndex = 0;

            // A bundle replaces all other contents: only the pack is shown, on the first spot, and
            // the method returns. This matches GetNumOfRewards returning 1.
            if (Model.BundleType != null)
            {
                GameObject reward = Spots[spotIndex].transform.FindChild("GO_CardPack").gameObject;
                CardPackRewardView reward_view = reward.GetComponent<CardPackRewardView>();
                reward_view.SetPackType(Model.BundleType);
                if (reward_view != null)
                {
                    reward.SetActive(true);
                    _RecycleActives.Add(reward);
                }
                return;
            }

            TournamentRewardSpot spot;
            // Every card here is docked as a small mini prefab.
            CardTypes.CardInitParams card_params = new CardTypes.CardInitParams(CardTypes.CardPrefabType.Mini, CardTypes.CardSize.Small);

            //Add money awards
            if (Model.Currency != null)
            {
                // The key must be present and its amount above zero, so a currency of 0 takes no
                // spot.
                if (Model.Currency.ContainsKey(CurrencyType.Premium))
                    if (Model.Currency[CurrencyType.Premium] > 0)
                    {
                        spot = Spots[spotIndex++].GetComponent<TournamentRewardSpot>();
                        CurrencyRewardView reward_view = spot.PremiumCurrencyReward.GetComponent<CurrencyRewardView>();
                        if (reward_view != null)
                        {
                            reward_view.gameObject.SetActive(true);
                            _RecycleActives.Add(reward_view.gameObject);
                            reward_view.SetAmount(Model.Currency[CurrencyType.Premium]);
                        }
                    }

                if (Model.Currency.ContainsKey(CurrencyType.Standard))
                    if (Model.Currency[CurrencyType.Standard] > 0)
                    {
                        spot = Spots[spotIndex++].GetComponent<TournamentRewardSpot>();
                        CurrencyRewardView reward_view = spot.StandardCurrencyReward.GetComponent<CurrencyRewardView>();
                        if (reward_view != null)
                        {
                            reward_view.gameObject.SetActive(true);
                            _RecycleActives.Add(reward_view.gameObject);
                            reward_view.SetAmount(Model.Currency[CurrencyType.Standard]);
                        }
                    }
            }

            //Add Card Templates
            if (Model.TemplateCardIDs != null)
            {
                // Each template card ID takes its own spot and is docked from the template, not
                // from owned card data.
                foreach (var reward in Model.TemplateCardIDs)
                {
                    if (_CardProxies == null)
                        _CardProxies = new System.Collections.Generic.List<CardProxy>();
                    spot = Spots[spotIndex++].GetComponent<TournamentRewardSpot>();
                    CardProxy cardProxy = spot.Card;
                    if (cardProxy != null)
                    {
                        cardProxy.DockTemplateCard(reward, card_params);
                        cardProxy.gameObject.SetActive(true);
                        _RecycleActives.Add(cardProxy.gameObject);
                        _CardProxies.Add(cardProxy);
                    }
                }
            }

            //Add Player Cards
            if (Model.PlayerCards != null)
            {
                if (_CardProxies == null)
                    _CardProxies = new System.Collections.Generic.List<CardProxy>();

                // Each player card takes one spot and is docked from the card data itself.
                for (int i = 0, len = Model.PlayerCards.Count; i < len; i++)
                {
                    spot = Spots[spotIndex++].GetComponent<TournamentRewardSpot>();
                    spot.Card.DockCard(Model.PlayerCards[i], card_params);
                    spot.Card.gameObject.SetActive(true);
                    _RecycleActives.Add(spot.Card.gameObject);
                    _CardProxies.Add(spot.Card);
                }
            }
        }
    }

    /// <summary>
    /// Counts the spots needed: 1 for a bundle, otherwise one for each currency and energy entry
    /// above zero plus every template and player card. For example, Currency {Premium:10,
    /// Standard:0}, no Energy and 2 template cards give 1 + 2 = 3.
    /// </summary>
    private int GetNumOfRewards(GeneralReward reward)
    {
        int total = 0;
        if (reward.BundleType != null)
        {
            return 1;
        }

        if (reward.Currency != null)
        {
            foreach (var type in reward.Currency.Keys)
            {
                if (reward.Currency[type] > 0)
                {
                    total++;
                }
            }
        }

        if (reward.Energy != null)
        {
            foreach (var type in reward.Energy.Keys)
            {
                if (reward.Energy[type] > 0)
                {
                    total++;
                }
            }
        }

        if (reward.TemplateCardIDs != null)
        {
            total += reward.TemplateCardIDs.Count;
        }

        if (reward.PlayerCards != null)
        {
            total += reward.PlayerCards.Count;
        }
        return total;
    }
}
