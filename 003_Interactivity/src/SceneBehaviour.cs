/*
 * Defines the scene identifiers, and how a scene change treats the previous screen: add it, don't
 * add it, or reset.
 */
using UnityEngine;

public enum PreviousScreenBehaviour
{
  Add,
  NoAdd,
  Reset,
  /// <summary>
  /// Count is 3, the number of behaviours declared before it.
  /// </summary>
  Count
}

public enum Scenes
{
  None,
  Boot,
  Background,
  Catalog_Countries,
  Catalog_Team,
  Customize,
  DailyTrophy,
  SelectOpponentQuickMatch,
  RewardsList,// * 8
  Main,
  MatchFlow,
  MatchFlowCardSelect,
  Options,
  PlayerInfo,
  PlayerResults,
  PostMatchFlow,
  PreMatchFlow,
  Splash,
  Store,
  PlayMode,
  CupMode,
  TournamentMain,
  Leaderboard,
  TournamentMode,
  TournamentRewardsList,
  GeneralRewards,
  Ladder,
  TopMenu,
  TransitionHelper,
  Upgrade,
  FindOpponents,
  ModalDialog,
  DailyReward,
  /// <summary>
  /// Count is 33, the number of scenes declared before it, None included.
  /// </summary>
  Count
}
