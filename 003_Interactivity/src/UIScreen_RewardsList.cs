using dalnevex.soccer;
using UnityEngine;
using ZendaTro;

/// <summary>
/// Lists the ladder rewards earned by games played, starting at the next reward to earn.
/// </summary>
public class UIScreen_RewardsList : UIScreen
{
    [SerializeField] private RewardsScroller rewardsScroller;

    protected override void OnPreTransitionIn()
    {
        base.OnPreTransitionIn();

        GameStateManager gsm = Manager<GameStateManager>.Instance;
        LadderRewardData ladderRewards = gsm.tuning.ladderrewards;
        int gamesPlayed = gsm.GetMyTeamData().record.GamesPlayed;

        // The rules are shown fewest games first, so the next reward's index is the number of
        // rules already reached, kept on the last rule once all are reached.
        int reached = 0;
        int count = 0;
        foreach (LadderRewardRule rule in ladderRewards.GetRewards())
        {
            ++count;
            if (rule.Value <= gamesPlayed)
            {
                ++reached;
            }
        }

        rewardsScroller.Initialize(ladderRewards, Mathf.Min(reached, count - 1));
    }

    public override void OnTransitionOutComplete()
    {
        base.OnTransitionOutComplete();
        rewardsScroller.Terminate();
    }
}
