/*
 * Holds two static lists of LoadingSequenceData, filled once by the static constructor before
 * either field is first read. The main list names scenes in a fixed order, each with a
 * start-enabled flag and a preload flag. The sandbox list starts empty. Both fields are public and
 * mutable, so every caller shares the same list instance.
 */
using System.Collections.Generic;

// Token: 0x02000250 RID: 592
public static class LoadingSequence
{
	// Token: 0x060010E0 RID: 4320 RVA: 0x0006FC28 File Offset: 0x0006E028
	static LoadingSequence()
	{
		List<LoadingSequenceData> list = new List<LoadingSequenceData>();
		// Entries keep insertion order. Background is first, and it is one of two entries in this
		// list created with startEnabled set to true.
		list.Add(new LoadingSequenceData(Scenes.Background, true, false));
		list.Add(new LoadingSequenceData(Scenes.Main, false, false));
		list.Add(new LoadingSequenceData(Scenes.Upgrade, false, false));
		list.Add(new LoadingSequenceData(Scenes.Store, false, false));
		list.Add(new LoadingSequenceData(Scenes.PlayerInfo, false, false));
		list.Add(new LoadingSequenceData(Scenes.PlayerResults, false, false));
		list.Add(new LoadingSequenceData(Scenes.Catalog_Countries, false, false));
		list.Add(new LoadingSequenceData(Scenes.Catalog_Team, false, false));
		list.Add(new LoadingSequenceData(Scenes.Customize, false, false));
		list.Add(new LoadingSequenceData(Scenes.Options, false, false));
		list.Add(new LoadingSequenceData(Scenes.PreMatchFlow, false, false));
		list.Add(new LoadingSequenceData(Scenes.MatchFlowCardSelect, false, false));
		list.Add(new LoadingSequenceData(Scenes.MatchFlow, false, false));
		list.Add(new LoadingSequenceData(Scenes.PostMatchFlow, false, false));
		list.Add(new LoadingSequenceData(Scenes.DailyTrophy, false, false));
		list.Add(new LoadingSequenceData(Scenes.SelectOpponentQuickMatch, false, false));
		list.Add(new LoadingSequenceData(Scenes.RewardsList, false, false));
		list.Add(new LoadingSequenceData(Scenes.Leaderboard, false, false));
		list.Add(new LoadingSequenceData(Scenes.TournamentMain, false, false));
		list.Add(new LoadingSequenceData(Scenes.CupMode, false, false));
		list.Add(new LoadingSequenceData(Scenes.Ladder, false, false));
		list.Add(new LoadingSequenceData(Scenes.PlayMode, false, false));
		list.Add(new LoadingSequenceData(Scenes.TournamentMode, false, false));
		list.Add(new LoadingSequenceData(Scenes.TournamentRewardsList, false, false));
		list.Add(new LoadingSequenceData(Scenes.GeneralRewards, false, false));
		list.Add(new LoadingSequenceData(Scenes.DailyReward, false, false));
		list.Add(new LoadingSequenceData(Scenes.TopMenu, false, false));
		list.Add(new LoadingSequenceData(Scenes.FindOpponents, false, false));
		// This is the second and last start-enabled entry; every other entry passes false for
		// startEnabled.
		list.Add(new LoadingSequenceData(Scenes.TransitionHelper, true, false));
		list.Add(new LoadingSequenceData(Scenes.Splash, false, false));
		// This is the only entry that sets preload; the others pass false explicitly, though the
		// constructor also defaults it to false.
		list.Add(new LoadingSequenceData(Scenes.ModalDialog, false, true));
		LoadingSequence.mainLoadSequenceData = list;
		// Starts empty; this constructor adds no entries to it.
		LoadingSequence.sandboxLoadSequenceData = new List<LoadingSequenceData>();
	}

	// Token: 0x04000CB6 RID: 3254
	public static List<LoadingSequenceData> mainLoadSequenceData;

	// Token: 0x04000CB7 RID: 3255
	public static List<LoadingSequenceData> sandboxLoadSequenceData;
}
