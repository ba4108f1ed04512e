/*
 * Outcome values, with a separate value for when the browser is active.
 */
namespace TorroVia.Core.Enums
{
    public enum Result
    {
        Successful,
        BrowserActive,
        Failed
    }
}
