/*
 * Declares the cup view model and the lock, won and state enums for cups. Callers look up cup
 * groups and the cups in a group, start, restart and end a cup by its key, and query standings,
 * rewards, opponents and matches left. Lock and won states each have a Newly value, and the view
 * model has calls that clear newly unlocked and newly won cups.
 */
using ZendaTro;
using System.Collections.Generic;

public enum TestCupViewModelState
{
  Start,
  Continue,
  End
}

public enum CupLockState
{
  None,
  Locked,
  Unlocked,
  NewlyUnlocked,
}

public enum CupWonState
{
  None,
  Won,
  NewlyWon,
  /// <summary>
  /// Count is 3, the number of won states declared before it.
  /// </summary>
  Count
}

public enum CupState
{
  None,
  Active,
  Available,
  Unavailable,
}

public interface ICupViewModel
{
  CupGroupData[] GetCupGroups(bool includeHidden = false);
  CupData[] GetCupsForGroup(string groupKey);
  string GetCurrentCupKey();
  bool GetIsCupActive(string cupKey);
  /// <summary>
  /// assertOnError defaults to true; callers pass false to query without that default.
  /// </summary>
  CupMatchInitParams GetCurrentCupMatchInitParams(string cupKey, bool assertOnError = true);
  CupStandingsData GetCurrentCupStandings(string cupKey);
  bool StartCup(string cupKey);
  bool GetIsCupComplete(string cupKey);
  int GetCupMatchesLeftCount(string cupKey);
  MatchInfoData GetRestartCost();
  IList<GeneralReward> GetCupRewards(string cupKey);
  bool RestartCup(string cupKey);
  TeamData GetNextCupOpponent(string cupKey);
  CupData GetCupData(string cupKey);
  bool EndCup(string cupKey);
  void ClearNewlyUnlockedCups();
  void ClearNewlyWonCups();
  TeamData GetOpponent(string cupKey, string teamId);
}
