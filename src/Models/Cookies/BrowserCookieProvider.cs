/*
 * Collects cookie hosts across all of a browser's profiles into one list without duplicates,
 * keeping the order in which each host was first seen.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cookies
{
    public class BrowserCookieProvider : ICookieInformationProvider
    {
        private readonly IBrowser _browser;
        private readonly ICytaLin _log;

        public BrowserCookieProvider(IBrowser browser, ICytaLin log)
        {
            _browser = browser;
            _log = log;
        }

        public IEnumerable<ICookieInformation> Cookies => throw new NotImplementedException();

        public IEnumerable<string> GetDistinctHosts()
        {
            var domains = new List<string>();
            foreach (var profile in _browser.GetProfiles())
            {
                IEnumerable<string> distinctHosts = Array.Empty<string>();
                try
                {
                    // The Where filter is lazy and consults domains only when enumerated, so hosts
                    // already collected from earlier profiles are skipped.
                    distinctHosts = profile.CookieProvider.GetDistinctHosts().Where(s => !domains.Contains(s));
                    if (distinctHosts.Any())
                    {
                        domains.AddRange(distinctHosts);
                    }
                }
                catch (Exception ex)
                {
                    // A failing profile is logged and skipped, and hosts from the other profiles
                    // are still returned.
                    _log?.Error(
                        $"Error accessing cookie domains for {_browser.GetBrowserType()}-profile '{profile.Name}'",
                        ex);
                }
            }

            return domains;
        }
    }
}
