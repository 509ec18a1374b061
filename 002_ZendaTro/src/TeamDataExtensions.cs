using System;
using System.Collections.Generic;
using System.Linq;
using ZendaTro;
using ZendaTro.Util;

/// <summary>
/// Perforrms verifcation of a team agains a gamestate
/// especially to
/// (1) validate that the lineup players are properly in the correct role and (2) that all of the lineup player ids are valie
///     in the context of the gameState
/// </summary>

public static class TeamDataExtensions
{
    /// <summary>
    /// Thrown when a player id is looked up on a team that does not list it.
    /// </summary>
    public class TeamDataException : Exception
    {
        public TeamDataException()
        {
        }

        public TeamDataException(string message)
            : base(message)
        {
        }

        public TeamDataException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Determines whether player playerid is on the specified team.
    /// </summary>
    /// <returns><c>true</c> if this instance is player on team the specified teamData playerid; otherwise, <c>false</c>.</returns>
    /// <param name="team">Team.</param>
    /// <param name="playerid">Playerid.</param>
    public static bool IsPlayerOnTeam(this ZendaTro.TeamData team, string playerid)
    {
        // Checks lineup then inventory; an id in neither gives false.
        return team.lineup.players.Contains(playerid) || team.inventory.players.Contains(playerid);
    }

    public static bool IsPlayerInLineup(this ZendaTro.TeamData team, string playerid)
    {
        return team.lineup.players.Contains(playerid);
    }

    public static IList<string> GetPlayerList(this ZendaTro.TeamData team, string playerid)
    {
        if (team.lineup.players.Contains(playerid))
            return team.lineup.players;

        if (team.inventory.players.Contains(playerid))
            return team.inventory.players;

        throw new TeamDataException("GetPlayerList: Player id " + playerid + " not found on team: " + team._id);
    }

    public static PlayerData GetPlayer(this ZendaTro.TeamData team, ZendaTro.GameStateData state, string playerid)
    {
        if (!team.IsPlayerOnTeam(playerid))
            throw new TeamDataException("GetPlayer: Player id " + playerid + " not found on team: " + team._id);

        // Membership is checked against the team first; the state lookup can still throw if the
        // state lacks the id.
        return state.players[playerid];
    }

    public static void PrintPlayers(List<string> ids, IDictionary<string, ZendaTro.PlayerData> players)
    {
        Debug.Log("______________________________________________");
        foreach (var id in ids)
        {
            var player = players[id];
            // Prints slot, role, rank, skill total cut to int, full name and country in
            // fixed-width columns.
            ZendaTro.Util.Debug.Log("{0,-2} {1,-4} {2,-10} {3,6} {4,-20} {5,-10}", player.teamSlot, player.role, player.rank, (int)player.skills.Sum(kv => kv.Value), player.firstName + " " + player.lastName, player.country);
        }
        Debug.Log("______________________________________________");
    }

    public static bool ValidateTeam(this ZendaTro.TeamData team, GameStateData gs, bool print = false)
    {
        if (print)
            PrintPlayers(team.lineup.players, gs.players);

        if (print)
            PrintPlayers(team.inventory.players, gs.players);

        // Checks only the first five lineup entries; a lineup shorter than five throws
        // ArgumentOutOfRangeException.
        for (int slot = 0; slot < 5; ++slot)
        {
            team.GetPlayer(gs, team.lineup.players[slot]);
        }

        // Any failure throws instead, so this returns true only.
        return true;
    }

    /// <summary>
    /// Calculates a team's rating based on its players' attributes
    /// </summary>
    /// <returns>The team rating.</returns>
    /// <param name="teamData">Team data.</param>
    /// <param name="players">Players.</param>
    public static float CalculateTeamRating(this ZendaTro.TeamData teamData, IList<PlayerData> players)
    {
        float retval = 0f;
        foreach (var p in players)
        {
            // Each skill value is cut to int before summing, so fractions are dropped: 2.7 and 3.6
            // add up to 5, not 6.
            retval += p.skills.Sum(kv => (int)kv.Value);
        }

        return retval;
    }

    /// <summary>
    /// Calculates the team rating when there is an immutable gamestate. this is mostly used for front end scenarios
    /// like displaying the battle rating to the player in the versus scene, etc.
    /// </summary>
    /// <returns>The team rating.</returns>
    /// <param name="teamData">Team data.</param>
    /// <param name="gameState">Game state.</param>
    public static float CalculateTeamRating(this ZendaTro.TeamData teamData, GameStateData gameState)
    {
        // Rates the lineup only; inventory players are not counted.
        return teamData.CalculateTeamRating(gameState.GetTransformPlayerDataList(null, teamData.lineup.players));
    }

    /// <summary>
    /// Finds a player of a specific role
    /// </summary>
    /// <returns>The of type.</returns>
    /// <param name="teamData">Team data.</param>
    /// <param name="apiParams">Api parameters.</param>
    /// <param name="gameState">Game state.</param>
    /// <param name="role">Role.</param>
    public static PlayerData PlayerOfType(this TeamData teamData, ApiParams apiParams, GameStateData gameState, PlayerRole role)
    {
        // Returns the first lineup player with the role, or null if there is none.
        foreach (var playerId in teamData.lineup.players)
        {
            PlayerData p = gameState.players[playerId];
            if (role == p.role)
            {
                return p;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds a random player of a specific role
    /// </summary>
    /// <returns>The player of type.</returns>
    /// <param name="teamData">Team data.</param>
    /// <param name="apiParams">Api parameters.</param>
    /// <param name="gameState">Game state.</param>
    /// <param name="roleBitMask">Role bit mask.</param>
    /// <param name="excludeList">Exclude list.</param>
    public static PlayerData RandomPlayerOfType(this TeamData teamData, ApiParams apiParams, GameStateData gameState, int roleBitMask, List<string> excludeList, bool excludeAdd = false)
    {
        // filter to only those that match role and not in exlude list
        var filtered = new List<string>();
        foreach (var playerId in teamData.lineup.players)
        {
            PlayerData p = gameState.players[playerId];
            // A mask of 0 matches every role; otherwise bit n stands for role value n, so mask 5
            // matches roles 0 and 2.
            if (roleBitMask == 0 || ((roleBitMask & (1 << (int)p.role)) != 0))
            {
                if (!excludeList.Contains(playerId))
                {
                    filtered.Add(playerId);
                }
            }
        }

        if (filtered.Count == 0)
        {
            return null;
        }

        PlayerData retVal = null;
        // Drawn from the ApiParams random source, so the same seed and call order repeat the same
        // pick.
        string id = filtered[apiParams.r.Next(0, filtered.Count)];
        // By default the pick goes into excludeList, so repeat calls with the same list never
        // return the same player twice.
        if (!excludeAdd)
        {
            excludeList.Add(id); // so caller doesn't need to add.
        }

        // Unlike PlayerOfType, this returns the player through GetTransformPlayerData.
        retVal = gameState.GetTransformPlayerData(apiParams, id);

        return retVal;
    }

    public static int CalculateAverageLevelOfRole(this TeamData teamData, ApiParams apiParams, GameStateData gameState, int roleBitMask)
    {
        var playerLevelsData = apiParams.tuning.playerlevels;
        var count = 0;
        var sum = 0;
        foreach (var playerId in teamData.lineup.players)
        {
            PlayerData p = gameState.players[playerId];
            if (roleBitMask == 0 || ((roleBitMask & (1 << (int)p.role)) != 0))
            {
                sum += p.GetLevel(playerLevelsData);
                count++;
            }
        }

        // Integer division rounds down, e.g. levels 3, 4 and 4 give 3; no matching player leaves
        // count at 0 and throws DivideByZeroException.
        return sum / count;
    }

    public static bool IsPlayerOverCardLimit(this ZendaTro.TeamData teamData)
    {
        int playerCardLimit = 100;
        int totalNumofPlayerCards = teamData.lineup.players.Count + teamData.inventory.players.Count;

        // Counts lineup and inventory together; exactly 100 cards is not over the limit.
        return totalNumofPlayerCards > playerCardLimit;
    }
}
