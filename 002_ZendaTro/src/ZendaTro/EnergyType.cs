namespace ZendaTro
{
    /// <summary>
    /// The two energies; a new user has both filled, in this order.
    /// </summary>
    public enum EnergyType
    {
        GameEnergy = 0,
        EventEnergy,
    }
}
