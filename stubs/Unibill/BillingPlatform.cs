// Stand-in for Unibill's BillingPlatform (namespace Unibill.Impl): the stores Unibill picks by platform.
namespace Unibill.Impl
{
    public enum BillingPlatform
    {
        GooglePlay,
        AppleAppStore,
        MacAppStore,
        UnityEditor
    }
}
