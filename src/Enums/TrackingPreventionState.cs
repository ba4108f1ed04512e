/*
 * The four tracking prevention levels, in order from Disabled to Strict.
 */
namespace TorroVia.Core.Enums
{
    public enum TrackingPreventionState
    {
        Disabled,
        Basic,
        Balanced,
        Strict
    }
}
