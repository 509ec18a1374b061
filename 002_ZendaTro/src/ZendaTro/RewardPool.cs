/*
 * Builds and drains a per-match reward pool. CreatePool sets how many regular and bonus cards a
 * match result earns, rolling the bonus chances once through that result's entry in the generator.
 * It also stores the generator and result on the pool. AwardFromPool and AwardBonusFromPool are
 * then called on that pool one card at a time: each spends one from its counter and asks the same
 * entry for a player. The two currency methods take the generator and result directly and never
 * touch a pool.
 */
using Newtonsoft.Json;
using dortelor.tech;
using ZendaTro;

namespace ZendaTro
{
	/// <summary>
	/// OptIn means only the three counters go to JSON; rewardGenerator and matchResult are not
	/// serialized, so a pool read back from JSON has rewardGenerator null until it is set again.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class RewardPool : Document
	{		
		[JsonProperty] public int CardsLeft;
		[JsonProperty] public int BonusCardsLeft;
		/// <summary>
		/// Set to 1 when the currency bonus roll succeeds and left 0 otherwise; CreatePool never
		/// sets any other amount.
		/// </summary>
		[JsonProperty] public int BonusCurrency;

		public RewardGeneratorData rewardGenerator;
		public MatchResult matchResult;
	}
	
	public class RewardGenerator
	{
		public static RewardPool CreatePool(hhRandom random, RewardGeneratorData generator, PlayerDBData playerDictionary, MatchResult matchResult)
		{
			RewardPool newRewardPool = new RewardPool();
			// The regular card count is read before the switch, so it is set even for a result the
			// switch does not list.
			newRewardPool.CardsLeft = generator.CardsWon[matchResult];
			// Each branch rolls the card bonus and the currency bonus independently, so a result
			// may earn either, both or neither.
			switch (matchResult)
			{
				case MatchResult.Win:
					if (generator.Win.RewardBonus(random))
					{
						newRewardPool.BonusCardsLeft = generator.BonusCardsWon[matchResult];
					}
					if (generator.Win.RewardCurrnecyBonus(random))
					{
						newRewardPool.BonusCurrency = 1;
					}
					break;

				case MatchResult.Draw:
					if (generator.Draw.RewardBonus(random))
					{
						newRewardPool.BonusCardsLeft = generator.BonusCardsWon[matchResult];
					}
					if (generator.Draw.RewardCurrnecyBonus(random))
					{
						newRewardPool.BonusCurrency = 1;
					}
					break;

				case MatchResult.Loss:
					if (generator.Loss.RewardBonus(random))
					{
						newRewardPool.BonusCardsLeft = generator.BonusCardsWon[matchResult];
					}
					if (generator.Loss.RewardCurrnecyBonus(random))
					{
						newRewardPool.BonusCurrency = 1;
					}
					break;
			}

			newRewardPool.rewardGenerator = generator;
			newRewardPool.matchResult = matchResult;
			return newRewardPool;
		}

		/// <summary>
		/// Hands out one regular card per call. With CardsLeft 2, the first two calls return
		/// players and the third returns null without touching the generator.
		/// </summary>
		public static PlayerData AwardFromPool (hhRandom random, RewardPool pool, PlayerDBData playerDictionary)
		{
			if(pool.CardsLeft <= 0)
			{
				return null;
			}

			// The counter is spent before the player is generated, so a result outside the three
			// cases still uses up a card and returns null.
			pool.CardsLeft--;

			PlayerData awardedPlayer = null;

			MatchResult result = pool.matchResult;
			RewardGeneratorData generator = pool.rewardGenerator;

			switch (result)
			{
				case MatchResult.Win:
					awardedPlayer = generator.Win.GeneratePlayerData(random, playerDictionary);
					break;

				case MatchResult.Draw:
					awardedPlayer = generator.Draw.GeneratePlayerData(random, playerDictionary);
					break;

				case MatchResult.Loss:
					awardedPlayer = generator.Loss.GeneratePlayerData(random, playerDictionary);
					break;
			}
				
			return awardedPlayer;
		}

		/// <summary>
		/// Works like AwardFromPool but spends BonusCardsLeft and asks for a bonus player; it
		/// returns null at once when CreatePool granted no bonus cards.
		/// </summary>
		public static PlayerData AwardBonusFromPool(hhRandom random, RewardPool pool, PlayerDBData playerDictionary)
		{
			if(pool.BonusCardsLeft <= 0)
			{
				return null;
			}

			pool.BonusCardsLeft--;

			PlayerData awardedPlayer = null;

			MatchResult result = pool.matchResult;
			RewardGeneratorData generator = pool.rewardGenerator;

			switch (result)
			{
				case MatchResult.Win:
					awardedPlayer = generator.Win.GenerateBonusPlayerData(random, playerDictionary);
					break;

				case MatchResult.Draw:
					awardedPlayer = generator.Draw.GenerateBonusPlayerData(random, playerDictionary);
					break;

				case MatchResult.Loss:
					awardedPlayer = generator.Loss.GenerateBonusPlayerData(random, playerDictionary);
					break;
			}

			return awardedPlayer;
		}

		/// <summary>
		/// Returns 0 when the result matches none of the three cases; otherwise returns whatever
		/// that result's entry generates for this currency type.
		/// </summary>
		public static int AwardRandomCurrency(hhRandom random, RewardGeneratorData generator, MatchResult result, CurrencyType type)
		{
			int currencyAmount = 0;

			switch (result)
			{
				case MatchResult.Win:
					currencyAmount = generator.Win.GenerateRandomCurrency(random, type);
					break;

				case MatchResult.Draw:
					currencyAmount = generator.Draw.GenerateRandomCurrency(random, type);
					break;

				case MatchResult.Loss:
					currencyAmount = generator.Loss.GenerateRandomCurrency(random, type);
					break;
			}

			return currencyAmount;
		}

		public static int AwardRandomBonusCurrency(hhRandom random, RewardGeneratorData generator, MatchResult result, CurrencyType type)
		{
			int currencyAmount = 0;

			switch (result)
			{
				case MatchResult.Win:
					currencyAmount = generator.Win.GenerateRandomBonusCurrecy(random, type);
					break;

				case MatchResult.Draw:
					currencyAmount = generator.Draw.GenerateRandomBonusCurrecy(random, type);
					break;

				case MatchResult.Loss:
					currencyAmount = generator.Loss.GenerateRandomBonusCurrecy(random, type);
					break;
			}

			return currencyAmount;
		}
	}	
}
