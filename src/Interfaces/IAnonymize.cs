/*
 * The interface for a browser whose user agent can be checked and switched to an anonymized value.
 */
using TorroVia.Core.Enums;

namespace TorroVia.Core.Interfaces
{
    public interface IAnonymize
    {
        BrowserType GetBrowserType();

        bool IsUserAgentAnonymized();

        bool SetUserAgentAnonymized(bool enabled);
    }
}
