/*
 * Cookie blocking levels for tracking protection, from Disabled to All.
 */
namespace TorroVia.Core.Enums
{
    public enum TrackingProtectionCookiesState
    {
        Disabled,
        CrossSiteAndSocialMediaTrackers,
        FromUnvisitedWebsites,
        ThirdParty,
        All
    }
}
