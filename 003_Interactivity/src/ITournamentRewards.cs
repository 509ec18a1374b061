/*
 * Declares a reward list for a tier key with a count, capacity and minimum tier. Add takes premium
 * and standard currency, a template id and a rank, and per-index getters read the currency amounts
 * and the template and rank dictionaries.
 */
using ZendaTro;
using dortelor.tech;

public interface ITournamentRewards
{
  int Count { get; set; }
  int Capacity { get; set; }
  int MinTier { get; set; }
  int GetPremiumCurrency(int index);
  int GetStandardCurrency(int index);
  hhDictionary<string, int> GetTemplateIdDict(int index);
  hhDictionary<ItemRank, int> GetRandomPlayerRankDict(int index);
  string RewardTierKey { get; set; }
  void Sort();
  void Add(int premiumCurrency, int standardCurrency, string templateId, ItemRank rank);
}
