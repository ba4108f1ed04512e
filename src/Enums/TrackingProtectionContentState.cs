/*
 * Scope of tracking content protection: disabled, private windows only, or all.
 */
namespace TorroVia.Core.Enums
{
    public enum TrackingProtectionContentState
    {
        Disabled,
        Private,
        All
    }
}
