/*
 * The three overall modes of tracking protection: Standard, Strict or Custom.
 */
namespace TorroVia.Core.Enums
{
    public enum TrackingProtectionState
    {
        Standard,
        Strict,
        Custom
    }
}
