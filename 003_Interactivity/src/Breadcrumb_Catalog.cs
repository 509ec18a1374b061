/// <summary>
/// Sets the badge flag from whether the catalog has an unclaimed reward.
/// </summary>
public class Breadcrumb_Catalog : BreadcrumbCardBase
{
    public override void Setup()
    {
        _badgeVisible = PlayModeCatalogCard.GetUnclaimedReward();

    }
}
