/*
 * An immutable snapshot of one energy pool at a single moment: the live level, the cap, a rebased
 * time, and the waits until the next recharge and until a full recharge.
 * EnergyData.GetCurrentEnergyData builds it.
 */
using System;

namespace ZendaTro
{
    public struct CurrentEnergyData
    {
        public readonly int energyLevel;
        public readonly int maxEnergyLevel;
        public readonly long energyBaseTime;
        public readonly TimeSpan timeUntilNextRecharge;
        public readonly TimeSpan timeUntilFullRecharge;

        public CurrentEnergyData(int energyLevel, int maxEnergyLevel, long energyBaseTime, TimeSpan timeUntilNextRecharge, TimeSpan timeUntilFullRecharge)
        {
            this.energyLevel = energyLevel;
            this.maxEnergyLevel = maxEnergyLevel;
            this.energyBaseTime = energyBaseTime;
            this.timeUntilNextRecharge = timeUntilNextRecharge;
            this.timeUntilFullRecharge = timeUntilFullRecharge;
        }

        public bool IsLevelFull()
        {
            // Uses >= so that a level above the cap, which increments can produce, still counts as
            // full.
            return energyLevel >= maxEnergyLevel;
        }
    }
}
