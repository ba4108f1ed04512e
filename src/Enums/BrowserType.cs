/*
 * Names the three browsers that the rest of the code works with.
 */
namespace TorroVia.Core.Enums
{
    public enum BrowserType
    {
        GoogleChrome,
        MozillaFirefox,
        MicrosoftEdge
    }
}
