using System;

namespace ZendaTro
{
    /// <summary>
    /// Hooks the client sets to hear of cards joining (card, team id, whether into the lineup) or
    /// leaving a game state.
    /// </summary>
    public static class GameStateEvents
    {
        public static Action<PlayerData, string, bool> OnPlayerAdded;
        public static Action<PlayerData> OnPlayerRemoved;
    }
}
