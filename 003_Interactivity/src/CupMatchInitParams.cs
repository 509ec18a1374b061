using System.Collections.Generic;
using ZendaTro;

/// <summary>
/// This class transfers all the data needed to initialize a Tournament Match. 
/// The fields must be populated before a Tournament match is launched. 
/// Use public function IsValid to make sure it is a complete initializer. 
/// 
/// </summary>
public class CupMatchInitParams
{
    public GameStateData OpponentData;
    public string OpponentDifficulty;
    public string OpponentTeamId;
    public Dictionary<TeamType, int> TeamRanks;
    public SeasonRecord UserRecord;
    public RewardGeneratorTuningData.RewardClass RewardClass;

    /// <summary>
    /// Defaults leave the object invalid: OpponentData is null and OpponentTeamId is empty, and
    /// both ranks are -1.
    /// </summary>
    public CupMatchInitParams()
    {
        OpponentData = null;
        OpponentDifficulty = "Random";
        OpponentTeamId = string.Empty;
        TeamRanks = new Dictionary<TeamType, int>();
        TeamRanks.Add(TeamType.User, -1);
        TeamRanks.Add(TeamType.Opponent, -1);
        UserRecord = new SeasonRecord();
        RewardClass = RewardGeneratorTuningData.RewardClass.Middle;
    }

    /// <summary>
    /// Call it before launching the Tournament match. TournamentManager has a generator function to initialize it. Use that unless you have a valid reason.
    /// </summary>
    public bool GetIsValid()
    {
        // Only the opponent data and team id are checked; ranks, record and reward class keep
        // their defaults even when those are unchanged.
        return (OpponentData != null && !string.IsNullOrEmpty(OpponentTeamId));
    }
}
