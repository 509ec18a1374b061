/// <summary>
/// Sets the badge flag each time Setup runs, from the badge manager's tournament flag.
/// </summary>
public class Breadcrumb_Tournaments : BreadcrumbCardBase
{
    public Breadcrumb_Tournaments()
    { }

    public override void Setup()
    {
        _badgeVisible = dalnevex.soccer.BadgeManagerBehaviour.Instance.GetShowTournamentBadge();
    }
}
