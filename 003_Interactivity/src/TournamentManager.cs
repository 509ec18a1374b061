/*
 * Keeps a single lazily created manager that lists the user's current and upcoming tournaments as
 * TournamentMainModel instances and tracks which one is selected. The list is rebuilt from the
 * GameStateManager's user game state and tournament tuning on every read of Tournaments, so each
 * read returns new model objects. SetSelectedTournament therefore picks from a fresh list.
 */
using System;
using System.Collections.Generic;
using dalnevex.soccer;
using ZendaTro;

using UnityEngine;

public class TournamentManager : IModel, ITournamentManager {

  private static TournamentManager _Instance;
  private ITournament[] _Tournaments;

  private TournamentManager() { 
    _Tournaments = null;
  }

  /// <summary>
  /// Creates the instance on the first call and returns the same one afterwards.
  /// </summary>
  public static TournamentManager Instance() {
    if (_Instance == null) {
      _Instance = new TournamentManager();
    }

    return _Instance;
  }

  /// <summary>
  /// Selects the first tournament whose Id equals id; with providedIdIsLowerCase only the
  /// tournament's Id is lowercased, so id itself has to be lowercase already. Returns false and
  /// leaves the selection unchanged when nothing matches.
  /// </summary>
  public bool SetSelectedTournament(string id, bool providedIdIsLowerCase = false) {
    bool success = false;

    foreach(ITournament t in Tournaments) {
      string tId = providedIdIsLowerCase ? t.Id.ToLower() : t.Id;
      if(tId == id) {
        SelectedTournament = t;
        success = true;
        break;
      }
    }

    return success;
  }

  public string Id { get; set; }

  public ITournament SelectedTournament { get; set; }

  public ITournament[] Tournaments { 
    get {
      PopulateTournaments();
      return _Tournaments;
    } 
  }

  /// <summary>
  /// Copies display fields from the snapshot and resolves the trophy model through TrophyDict, then
  /// calls Refresh to fill points, state and time left.
  /// </summary>
  private static void InitTournamentHelper(TournamentMainModel t, TournamentSnapshotData snapshotData, TournamentTuningData tuning, string tKey) {
    t.Id = tKey;
    t.Title = snapshotData.Title;
    t.TrophyModelName = tuning.TrophyDict[snapshotData.TrophyData.Key];

    //If the user doesn't have a tournament data for this there should be no rank, I don't want to
    //create a tournament for the user because the also uses the rank too.
    t.Place = 0;
    t.Type = TournamentType.UnlimitedMatches;

    t.Refresh();
  }

  /// <summary>
  /// Current tournaments come first in the array, then upcoming ones. If GameStateManager isn't
  /// initialized or both lists are empty, the result is an empty array rather than null.
  /// </summary>
  private void PopulateTournaments() {
    _Tournaments = null;

    if(Manager<GameStateManager>.Initialized == true) {
      GameStateManager transformEngine = Manager<GameStateManager>.Instance;

      GameStateProxy proxy = transformEngine.GetGameStateProxy(ZendaTro.TeamType.User);
      TournamentStates tournamentStates = proxy.GetDocument<TournamentStates>();
      TournamentTuningData tuning = transformEngine.tuning.tournament;
      string ownerTeamId = proxy.id;
      
      List<TournamentStartData> current, upcoming;
      TournamentUtil.GetTournaments(tuning, tournamentStates, out current, out upcoming);
      int curCnt = current.Count, upcCnt = upcoming.Count;

      if(curCnt > 0 || upcCnt > 0) {
        int tournamentsCnt = curCnt + upcCnt;
        int tournamentIndex = 0;

        _Tournaments = new ITournament[tournamentsCnt];

        for(int i = 0; i < curCnt; ++i) {
          TournamentStartData tournamentStart = current[i];
          string tKey = tournamentStart.Name;
          // An entered tournament uses the snapshot saved with its state, otherwise the tuning
          // catalog's snapshot.
          TournamentSnapshotData snapshot = tournamentStates.ContainsKey(tKey) ? tournamentStates[tKey].TournamentSnapshotData : tuning.TournamentDict[tKey].Snapshot;
          
          TournamentMainModel t = new TournamentMainModel(ownerTeamId, proxy.userTeam.name, transformEngine, tKey, tournamentStates, tuning);

          InitTournamentHelper(t, snapshot, tuning, tKey);

          _Tournaments[tournamentIndex] = t;
          ++tournamentIndex;
        }

        for(int i = 0; i < upcCnt; ++i) {
          TournamentStartData tournamentStart = upcoming[i];
          string tKey = tournamentStart.Name;
          TournamentSnapshotData snapshot = tournamentStates.ContainsKey(tKey) ? tournamentStates[tKey].TournamentSnapshotData : tuning.TournamentDict[tKey].Snapshot;
          
          TournamentMainModel t = new TournamentMainModel(ownerTeamId, proxy.userTeam.name, transformEngine, tKey, tournamentStates, tuning);

          InitTournamentHelper(t, snapshot, tuning, tKey);

          _Tournaments[tournamentIndex] = t;
          ++tournamentIndex;
        }
      }
    }

    if(_Tournaments == null) {
      _Tournaments = new ITournament[0];
    }
  }
}
