/*
 * A persisted document that records which (country, set) rewards have been granted, as a list of
 * string keys without duplicates. Add and both HasReward overloads build keys through MakeKey, so
 * they only match entries stored the same way. Exists takes a key that is already built.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using dortelor.tech;

namespace ZendaTro
{
    public class CardCatalogRewardState : Document
    {
        [JsonProperty]
        List<string> items;

        public CardCatalogRewardState()
        {
            items = new List<string>();
        }

        public void Add(Country country, int set)
        {
            string key = MakeKey(country, set);
            if(!items.Contains(key))
            {
                items.Add(key);
            }
        }

        public bool Exists(string id)
        {
            return items.Contains(id);
        }

        public IList<string> GetItems()
        {
            return items;
        }

        /// <summary>
        /// The key is the country's ToString followed by the set number; for example, a country
        /// that prints as X with set 3 gives "X3".
        /// </summary>
        public static string MakeKey(Country country, int set)
        {
            return country.ToString() + set;
        }

        public static bool HasReward(GameStateProxy gs, Country country, int set)
        {
            CardCatalogRewardState c = gs.GetDocument<CardCatalogRewardState>();
            return HasReward(c, country, set);
        }

        public static bool HasReward(CardCatalogRewardState c, Country country, int set)
        {
            string key = MakeKey(country, set);
            return c.GetItems().Contains(key);
        }
    }
}
