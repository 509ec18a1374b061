/*
 * Holds the input for one interactive match moment: each side's skill total and skill list, the
 * selected and full player lists, a completion callback and match bookkeeping. The constructor
 * creates the four player lists once and then calls Clear. Clear empties those lists in place, so
 * the same list instances live across resets.
 */
using System;
using System.Collections.Generic;

using ZendaTro;

namespace dalnevex.soccer
{
  public class InteractivityInputData
  {
    const int kDefaultSkillLevel = 100;

    public int                    PlayerSkill;
    public List<SkillTypes>       PlayerSkills;
    public int                    OpponentSkill;
    public List<SkillTypes>       OpponentSkills;
    public MatchFlowData.Moment   Moment;
    public List<PlayerData>       SelectedPlayers;
    public List<PlayerData>       Players;
    public List<PlayerData>       SelectedOpponents;
    public List<PlayerData>       Opponents;
    public Action<bool>           OnComplete;
    public string                 MatchId;
    public bool                   IsFromMatchFlow;
    public int                    playerScore;
    public int                    opponentScore;
    public int                    MomentTimeSeconds;

    public InteractivityInputData() {
      SelectedPlayers = new List<PlayerData>();
      Players = new List<PlayerData>();
      SelectedOpponents = new List<PlayerData>();
      Opponents = new List<PlayerData>();
      Clear();
    }

    /// <summary>
    /// Clear resets both skill totals to 100, the moment to Invalid, the callback, the match id and
    /// the flag. It leaves PlayerSkills, OpponentSkills, both scores and MomentTimeSeconds
    /// untouched.
    /// </summary>
    public void Clear() {
      PlayerSkill = kDefaultSkillLevel;
      OpponentSkill = kDefaultSkillLevel;
      Moment = MatchFlowData.Moment.Invalid;
      SelectedPlayers.Clear();
      Players.Clear();
      SelectedOpponents.Clear();
      Opponents.Clear();
      OnComplete = null;
      MatchId = string.Empty;
      IsFromMatchFlow = true;
    }

    /// <summary>
    /// Only the selected lists are checked. Two selected players and one selected opponent give
    /// true even when Players and Opponents are empty.
    /// </summary>
    public bool GetIsValid() {
      return SelectedPlayers != null && SelectedPlayers.Count > 0 && SelectedOpponents != null && SelectedOpponents.Count > 0;
    }

  }
}
