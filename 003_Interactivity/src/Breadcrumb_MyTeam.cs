/*
 * Shows the team card's badge when the team badge type read from the badge manager makes the
 * train, combine or swap badge visible.
 */
using dalnevex.soccer;

public class Breadcrumb_MyTeam : BreadcrumbCardBase
{
    public Breadcrumb_MyTeam()
    { }

    public override void Setup()
    {
        var timeteamBadge = BadgeManagerBehaviour.Instance.GetTeamBadgeType();

        bool hasTrainBadge = BadgeManagerBehaviour.GetIsTrainBadgeVisible(timeteamBadge);
        bool hasCombineBadge = BadgeManagerBehaviour.GetIsCombineBadgeVisible(timeteamBadge);
        bool hasSwapBadge = BadgeManagerBehaviour.GetIsSwapBadgeVisible(timeteamBadge);

        // Any one of the three is enough to show the badge.
        _badgeVisible = hasTrainBadge || hasCombineBadge || hasSwapBadge;
    }
}
