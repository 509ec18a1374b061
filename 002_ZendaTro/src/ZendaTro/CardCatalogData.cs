/*
 * Holds one completion reward per Country, filled by JSON deserialization, and extracts the single
 * template card id from such a reward.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZendaTro
{
    /// <summary>
    /// Contains the collection completion rewards by country.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CardCatalogData
    {
        [JsonProperty]
        Dictionary<Country, GeneralReward> completionReward;

        public CardCatalogData()
        {
            completionReward = new Dictionary<Country, GeneralReward>();
        }

        /// <summary>
        /// Uses the dictionary indexer, so a country with no entry throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        public GeneralReward GetCompletionReward(Country key)
        {
            return completionReward[key];
        }

        /// <summary>
        /// Returns an empty string when the reward or its TemplateCardIDs is null, and the only id
        /// when the list holds exactly one. It throws when the list holds zero ids or two or more.
        /// </summary>
        public string GetTemplateCardRewardID(Country country)
        {
            GeneralReward reward = GetCompletionReward(country);
            if (reward != null && reward.TemplateCardIDs != null)
            {
                if (reward.TemplateCardIDs.Count != 1)
                    throw new InvalidTransformationException("Invalid count for template card id reward!");
                return reward.TemplateCardIDs[0];
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
