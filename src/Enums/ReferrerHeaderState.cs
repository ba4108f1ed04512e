/*
 * The three states for when the referrer header is sent.
 */
namespace TorroVia.Core.Enums
{
    public enum ReferrerHeaderState
    {
        Never,
        OnlyOnClickableLinks,
        Always
    }
}
