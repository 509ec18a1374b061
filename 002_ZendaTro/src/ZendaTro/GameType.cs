namespace ZendaTro
{
    public enum GameType
    {
        INITIAL_TUTORIAL_GAME = 0,
        QUICK_MATCH,
        DAILY_TROPHY,
        TOURNAMENT,
        CUP_MODE,

        FriendlyMatch = INITIAL_TUTORIAL_GAME,
        QuickPlay = QUICK_MATCH,
        Exhibition = QUICK_MATCH,
        PickUpGame = QUICK_MATCH,
        OneShot = QUICK_MATCH,
        Friendly = QUICK_MATCH,
        DailyTrophy = DAILY_TROPHY,
        Tournament = TOURNAMENT,
        tournament = TOURNAMENT,
        MultiplayerTournament = TOURNAMENT,
        Events = TOURNAMENT,
        Ranked = TOURNAMENT,
        Cup = CUP_MODE,
        CUP = CUP_MODE,
        Ladder = CUP_MODE,
    }
}
