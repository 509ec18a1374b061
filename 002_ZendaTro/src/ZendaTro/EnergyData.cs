/*
 * Tracks one energy pool by storing only a level, the time that level was recorded and a bonus to
 * the cap, and derives the live level on demand from the tuning's recharge rules.
 * GetCurrentEnergyData projects the recharges earned since the base time. The mutators first take
 * that projection so that accrued energy is not lost, then write new stored values and raise the
 * shared static onEnergyLevelChanged event. CheckSufficientEnergy and the transform comparator
 * read through the same projection, so their results depend on ServerTime.UtcNowTicks at call
 * time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace ZendaTro
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EnergyData
    {
        /// <summary>
        /// This is the stored level as of energyBaseTime, not the live level; GetCurrentEnergyData
        /// adds the recharges earned since then.
        /// </summary>
        [JsonProperty]
        private int _energyLevel_EnergyLevelVerification;
        private int energyLevel { get { return _energyLevel_EnergyLevelVerification; } set { _energyLevel_EnergyLevelVerification = value; } }

        /// <summary>
        /// Ticks of the moment energyLevel was last valid; recharge counting starts from here.
        /// </summary>
        [JsonProperty]
        private long _energyBaseTime_ServerTimeVerficiation;
        private long energyBaseTime { get { return _energyBaseTime_ServerTimeVerficiation; } set { _energyBaseTime_ServerTimeVerficiation = value; } }

        [JsonProperty]
        private int _energyMaxBonus_EnergyMaxBonusVerification;
        private int energyMaxBonus { get { return _energyMaxBonus_EnergyMaxBonusVerification; } set { _energyMaxBonus_EnergyMaxBonusVerification = value; } }

        /// <summary>
        /// Not marked JsonProperty under opt-in serialization, so it is not written to JSON, and a
        /// deserialized instance keeps the enum's default until it is set.
        /// </summary>
        public EnergyType type;

        /// <summary>
        /// Static, so every subscriber hears changes from every EnergyData instance.
        /// </summary>
        public static event Action<int, int> onEnergyLevelChanged;

        public static bool CheckSufficientEnergy(GameStateProxy gameState, EnergyType type, int cost)
        {
            var userData = gameState.GetDocument<UserData>();
            return userData.GetEnergyByType(type).GetCurrentEnergyData(gameState.tuning).energyLevel >= cost;            
        }

        public int GetEnergyMaxValue(ITuningData tuningData)
        {
            EnergyTuningData tuningEnergyData = tuningData.prices.GetEnergyByType(type);
            // The cap is the tuning maximum plus any bonus added by IncrementMaxEnergy.
            return tuningEnergyData.EnergyMax + energyMaxBonus;
        }

        public CurrentEnergyData GetCurrentEnergyData(ITuningData tuningData)
        {
            EnergyTuningData tuningEnergyData = tuningData.prices.GetEnergyByType(type);

            long serverTime = ServerTime.UtcNowTicks;
            long elapsedTicks = serverTime - energyBaseTime;
            TimeSpan timeSpan = new TimeSpan(elapsedTicks);
            // TotalSeconds is truncated to int before the integer division, so only whole recharge
            // intervals count. Example: 700 s elapsed with a 300 s interval gives 2 recharges,
            // which lifts a stored level of 2 to 4 when the cap is 5 and the amount is 1.
            int recharges = (int)timeSpan.TotalSeconds / tuningEnergyData.EnergyRechargeTimeInSeconds;

            int currentEnergy = energyLevel;
            int maxEnergy = tuningEnergyData.EnergyMax + energyMaxBonus;

            // A level already at or above the cap gets no recharges, and it is not lowered to the
            // cap either.
            if (currentEnergy < maxEnergy)
            {
                currentEnergy += recharges * tuningEnergyData.EnergyRechargeAmount;
                if (currentEnergy > maxEnergy) currentEnergy = maxEnergy;
            }

            long baseTimeTicks = energyBaseTime;
            // Advances the base by exactly the intervals consumed (10,000,000 ticks per second),
            // keeping the partial interval. Example: base plus 600 s, which leaves 100 s of
            // progress toward the next recharge.
            baseTimeTicks += recharges * tuningEnergyData.EnergyRechargeTimeInSeconds * 10000000L;

            //Energy is full, pretend we recharged right now
            if (currentEnergy >= maxEnergy)
            {
                baseTimeTicks = serverTime;
            }

            // Example continued: (base + 600 s + 300 s) minus now leaves 200 s.
            long timeUntilNextRechargeTicks = (baseTimeTicks + tuningEnergyData.EnergyRechargeTimeInSeconds * 10000000L) - serverTime;
            TimeSpan timeUntilNextRecharge = new TimeSpan(timeUntilNextRechargeTicks);

            // The pending recharge covers one unit, hence currentEnergy + 1; each remaining unit
            // adds a full interval. Example with cap 5 and level 4: 200 s + (5 − 5) × 300 s = 200
            // s.
            long timeUntilFullRechargeTicks = timeUntilNextRechargeTicks + (maxEnergy - Math.Min(currentEnergy + 1, maxEnergy)) * tuningEnergyData.EnergyRechargeTimeInSeconds * 10000000L;
            if (currentEnergy >= maxEnergy) timeUntilFullRechargeTicks = 0;
            TimeSpan timeUntilFullRecharge = new TimeSpan(timeUntilFullRechargeTicks);

            CurrentEnergyData energyData = new CurrentEnergyData(currentEnergy, maxEnergy, baseTimeTicks, timeUntilNextRecharge, timeUntilFullRecharge);
            return energyData;
        }

        internal void DecrementEnergyLevel(ApiParams apiParams, int amount, bool fireChangedEvent = true)
        {
            CurrentEnergyData currentEnergy = GetCurrentEnergyData(apiParams.tuning);

            // Commits the projected base time together with the level, so recharges already earned
            // are folded into the stored level and partial progress toward the next one is kept.
            this.energyBaseTime = currentEnergy.energyBaseTime;

            int previousEnergyLevel = currentEnergy.energyLevel;

            this.energyLevel = currentEnergy.energyLevel - amount;

            // By the time this throws, the stored level and base time have already been
            // overwritten.
            if (this.energyLevel < 0)
            {
                throw new Exception("EnergyData::DecrementEnergyLevel - energyLevel negative: " + this.energyLevel);
            }

            if (fireChangedEvent)
            {
                EnergyLevelChanged(previousEnergyLevel, this.energyLevel);
            }
        }

        internal void IncrementEnergyLevel(ApiParams apiParams, int amount, bool fireChangedEvent = true)
        {
            CurrentEnergyData currentEnergy = GetCurrentEnergyData(apiParams.tuning);

            int previousEnergyLevel = currentEnergy.energyLevel;

            // Adds to the stored level without moving the base time. The stored level can
            // therefore exceed the cap, and a level at or above the cap is reported as it stands.
            this.energyLevel += amount;

            if (fireChangedEvent)
            {
                //You may not have gained the amount you found because you may hit a max, but the caller who increments
                //knows what it should've incremented by
                EnergyLevelChanged(previousEnergyLevel, previousEnergyLevel + amount);
            }
        }

        internal void IncrementMaxEnergy(ApiParams apiParams, int amount, bool fireChangedEvent = true)
        {
            CurrentEnergyData currentEnergy = GetCurrentEnergyData(apiParams.tuning);

            // Raising the bonus first means the cap is already higher when the level is raised by
            // the same amount.
            this.energyMaxBonus += amount;

            IncrementEnergyLevel(apiParams, amount, fireChangedEvent);
        }

        internal void SetEnergyLevel(ApiParams apiParams, int energyLevel, bool fireChangedEvent = true)
        {
            long serverTime = ServerTime.UtcNowTicks;
            CurrentEnergyData currentEnergy = GetCurrentEnergyData(apiParams.tuning);

            int previousEnergyLevel = currentEnergy.energyLevel;

            this.energyLevel = energyLevel;
            // Resets the base to now, so any partial progress toward the next recharge is
            // discarded.
            this.energyBaseTime = serverTime;

            if (fireChangedEvent)
            {
                EnergyLevelChanged(previousEnergyLevel, this.energyLevel);
            }
        }

        private void EnergyLevelChanged(int previousEnergyLevel, int newEnergyLevel)
        {
            if (onEnergyLevelChanged != null) onEnergyLevelChanged(previousEnergyLevel, newEnergyLevel);
        }

        public static TransformApi.TransformComparatorFn EnergyTransformComparatorGenerator(EnergyType type)
        {
            return (ApiParams apiParams, JObject clientObj, JObject serverObj, TransformApi.CompareResult results) =>
            {
                // Only the server copy decides the result; the client copy is parsed only to
                // describe a failure.
                EnergyData serverEnergyData = serverObj.ToObject<EnergyData>();
                CurrentEnergyData serverCurrentEnergyData = serverEnergyData.GetCurrentEnergyData(apiParams.tuning);

                // The check passes whenever the server's projected level is zero or more.
                if (serverCurrentEnergyData.energyLevel < 0)
                {
                    EnergyData clientEnergyData = clientObj.ToObject<EnergyData>();
                    CurrentEnergyData clientCurrentEnergyData = clientEnergyData.GetCurrentEnergyData(apiParams.tuning);
                    results.failDescription = string.Format("Energy " + type.ToString() + " Validation FAILED!!!\n" +
                                                            "clientEnergy::level " + clientEnergyData.energyLevel + "\n" +
                                                            "clientEnergy::baseTime " + clientEnergyData.energyBaseTime + " - " + new DateTime(clientEnergyData.energyBaseTime).ToString("yyyy-MM-ddTHH:mm:ss.fff") + "\n" +
                                                            "serverEnergy::level " + serverEnergyData.energyLevel + "\n" +
                                                            "serverEnergy::baseTime " + serverEnergyData.energyBaseTime + " - " + new DateTime(serverEnergyData.energyBaseTime).ToString("yyyy-MM-ddTHH:mm:ss.fff") + "\n", new object[0]);
                    return false;
                }

                return true;
            };
        }
    }
}
