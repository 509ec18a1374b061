/*
 * Builds card packs from tuning. The card types in a pack are drawn from a weighted distribution,
 * and GenerateCard turns each type into an inventory item. A player card takes its role from a
 * fixed list or a distribution, and its rank from a distribution. A currency card draws a currency
 * type and a Gaussian amount, credits the user's balance, and then becomes a currency item whose
 * id comes from ApiParams.
 */
using dortelor.tech;
using Newtonsoft.Json;
using ZendaTro.RandomExtensions;
using System.Collections.Generic;

namespace ZendaTro
{
    public static class CardGen
    {
        public static InventoryItemList GenerateCardPack(ApiParams apiParams, GameStateData gameState, string cardPackType)
        {
            CardPacksData cardPacksData = apiParams.tuning.cardpacks;
            CardPackGenData cardPackGenData = cardPacksData.Packs[cardPackType];

            // All CardsPerPack card types are drawn in one call from the pack's weighted
            // distribution.
            IList<CardTypes> cardTypes = apiParams.r.DiscretePDF<CardTypes>(cardPackGenData.CardTypesDistribution, cardPackGenData.CardsPerPack);
            
            InventoryItemList cardsInPack = new InventoryItemList();
            // The slot index is passed down so that a fixed role list maps to cards slot by slot.
            int packIndex = 0;
            foreach (CardTypes cardType in cardTypes)
            {
                InventoryItemData cardGeneratedFromPack = GenerateCard(apiParams, gameState, cardPackGenData, cardType, cardPackType, packIndex);
                cardsInPack.Add(cardGeneratedFromPack);

                packIndex++;
            }

            return cardsInPack;
        }

        public static InventoryItemData GenerateCard(ApiParams apiParams, GameStateData gameState, CardPackGenData packGenData, CardTypes cardType, string cardPackType = null, int packIndex = 0)
        {
            switch (cardType)
            {
                case CardTypes.Player:
                    PlayerRole playerRole;
                    if (packGenData.PlayerRolesList != null)
                    {
                        // The fixed list is indexed by the card's slot in the pack, so it needs an
                        // entry for every slot that draws a player card.
                        playerRole = packGenData.PlayerRolesList[packIndex];
                    }
                    else
                    {
                        playerRole = (apiParams.r.DiscretePDF<PlayerRole>(packGenData.PlayerRolesDistribution, 1))[0];
                    }
                    ItemRank rank = (apiParams.r.DiscretePDF<ItemRank>(packGenData.PlayerRanksDistribution, 1))[0];

                    PlayerData newPlayerCard = ZendaTro.PlayerInfo.CreatePlayerFromDBForInventory(apiParams, gameState, playerRole, rank);
                    // Having a listener is optional. The card is returned either way.
                    if (GameStateEvents.OnPlayerAdded != null)
                    {
                        GameStateEvents.OnPlayerAdded(newPlayerCard, gameState.team._id, false);
                    }
                    return newPlayerCard;
                case CardTypes.Currency:
                    CurrencyType currencyType = apiParams.r.DiscretePDF<CurrencyType>(packGenData.CurrencyTypeDistribution, 1)[0];
                    // The int cast truncates toward zero, so a draw of 4.7 gives 4.
                    int quantityToSet = (int) apiParams.r.Gaussian(packGenData.CurrencyTypeAmount[currencyType]);
                    var currencyDict = new CurrencyDict();
                    currencyDict.Add(currencyType, quantityToSet);
                    return CardGen.GenerateCurrencyCard(apiParams, gameState, currencyDict);
                // A card type with no case adds a null entry to the pack.
                default:
                    return null;
            }
        }

        public static CurrencyItemData GenerateCurrencyCard(ApiParams apiParams, GameStateData gameState, CurrencyDict currencyDict)
        {
            // The balance is credited before the card is built, so the credit stands even when
            // this method returns null below.
            gameState.GetDocument<UserData>(apiParams).currency.AddToBalance(gameState._id, currencyDict, true, CurrencyData.AnalyticsEventSource("GenerateCurrencyCard"));
            CurrencyType currencyType = CurrencyType.Standard;
            int changedValue = 0;
            // Only the first positive entry becomes the card. If every amount is zero or negative,
            // changedValue stays 0 and no card is made.
            foreach(KeyValuePair<CurrencyType, int> pair in currencyDict)
            {
                if(pair.Value > 0) //IF this changes, maybe we need to reconsider AddToBalance, and do post-filtering there
                {
                    currencyType = pair.Key;
                    changedValue = pair.Value;
                    break;
                }
            }
            if (changedValue == 0)
            {
                return null;
            }
            CurrencyItemData currencyCard = new CurrencyItemData(currencyType, changedValue);
            currencyCard._id = apiParams.CreateDocId<CurrencyItemData>(currencyCard);
            // The event name joins the currency type with the card type, for example
            // economy/Standard/source/pack_Currency.
            Analytics.SendEventWithDefaults("economy/" + currencyType.ToString() + "/source/pack_"+CardTypes.Currency+"", changedValue);
            return currencyCard;
        }
    }
}
