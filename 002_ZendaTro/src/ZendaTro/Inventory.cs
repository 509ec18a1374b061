/*
 * Prices a sale of cards by summing the GrindCardValue for each player card's rank, looked up by
 * its item type. If any card in the request is not a player, the total is cleared and an empty
 * CurrencyDict is returned, so a mixed request prices at nothing.
 */
using ZendaTro.Util;
using dortelor.tech;

namespace ZendaTro
{
	public static class Inventory
	{
		public static CurrencyDict GetResalePriceOfCards(ApiParams apiParams, GameStateData gameState, TransformApi.SellCardParams inParams)
		{
			bool foundUnkownIDPrefix = false;
			CurrencyDict resaleValue = new CurrencyDict();
			foreach (var pair in inParams.cardsToSellDict)
			{
				if (pair.Value == InventoryItemType.Player)
				{
					ItemRank rank = gameState.GetTransformPlayerData(apiParams, pair.Key).rank;
					var grindCardValue = apiParams.tuning.prices.GrindCardValue[pair.Value];
					resaleValue.AddCurrency(grindCardValue[rank]);
				}
				else
				{
					Debug.Log("unimplemnted item type : " + pair.Key);
					foundUnkownIDPrefix = true;
				}
			}

			if (foundUnkownIDPrefix)
			{
				resaleValue.Clear();
			}

			return resaleValue;
		}
	}
}
