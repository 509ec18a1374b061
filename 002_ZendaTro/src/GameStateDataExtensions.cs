/// <summary>
/// Extends game-state data: Validate runs team validation without printing, and GetInventorySize
/// returns the players collection's count.
/// </summary>
public static class GameStateDataExtensions
{
    public static void Validate(this ZendaTro.GameStateData gs)
    {
        gs.team.ValidateTeam(gs, false);
    }

    public static int GetInventorySize(this ZendaTro.GameStateData state)
    {
        return state.players.Count;
    }
}
