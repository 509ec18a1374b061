
// Token: 0x020007A1 RID: 1953
public class TournamentRewardsScrollerViewModel : ScrollerViewModel<ITournamentRewards>
{
}
