/*
 * Exposes a set of cookies and the distinct host names found among them.
 */
using System.Collections.Generic;

namespace TorroVia.Core.Interfaces {
    public interface ICookieInformationProvider {
        IEnumerable<ICookieInformation> Cookies { get; }

        IEnumerable<string> GetDistinctHosts();
    }
}
