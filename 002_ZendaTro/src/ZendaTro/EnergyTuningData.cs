namespace ZendaTro
{
    /// <summary>
    /// One energy type: its maximum, and how much comes back every EnergyRechargeTimeInSeconds.
    /// </summary>
    public class EnergyTuningData
    {
        public int EnergyMax;
        public int EnergyRechargeAmount;
        public int EnergyRechargeTimeInSeconds;
    }
}
