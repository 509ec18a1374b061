
// Token: 0x020007A3 RID: 1955
public class TournamentScrollerViewModel : ScrollerViewModel<ITournament>
{
}
