/// <summary>
/// Sets the badge flag each time Setup runs, from the badge manager's new-cup-group flag.
/// </summary>
public class Breadcrumb_CupMode : BreadcrumbCardBase
{
    public Breadcrumb_CupMode()
    { }

    public override void Setup()
    {
        _badgeVisible = dalnevex.soccer.BadgeManagerBehaviour.Instance.GetShowNewCupGroupBadge();
    }
}
