/*
 * Plain data holders for cup groups, cups, cup-won prerequisites and team standings; they carry
 * tuning data, states, keys and records with no behaviour.
 */
using UnityEngine;
using ZendaTro;

public class CupGroupData
{
    public CupModeTuningData.GroupData Data;
    public string Key;

}

public class CupData
{
    public CupModeTuningData.CupData Data;
    public CupState State;
    public CupLockState LockState;
    public CupWonState WonState;
    public string Key;
    public string GroupKey;
    public CupWonPrereqData[] Prereqs;
    public Color32 DifficultyColour;
}
public class CupWonPrereqData
{
    public string Title;
}

public class TeamEntryData
{
    public string Name;
    public TeamData Team;
    public SeasonRecord Record;
}

public class TournamentTeamEntryData : TeamEntryData
{
    public int Streak;
}

public class CupStandingsData
{
    /// <summary>
    /// SortedList keeps teams ordered by their int key and throws on a duplicate key.
    /// </summary>
    public System.Collections.Generic.SortedList<int, TeamEntryData> Teams;
    public TeamEntryData UserTeam;
    public int UserIndex;
}
