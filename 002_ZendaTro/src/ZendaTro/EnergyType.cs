namespace ZendaTro
{
    /// <summary>
    /// The two energies; a new user has both filled, in this order.
    /// </summary>
    public enum EnergyType
    {
        GameEnergy = 0,
        EventEnergy,

        Game = GameEnergy,
        game = GameEnergy,
        Primary = GameEnergy,
        Match = GameEnergy,
        eMatch = GameEnergy,
        Event = EventEnergy,
        event_1 = EventEnergy,
        eTournament = EventEnergy,
        Pass = EventEnergy,
    }
}
