/*
 * Reduces cookie host names to shorter domains and builds an SQL filter that leaves out given
 * domains. GetDistinctDomains passes a provider's hosts to GetDomainsFromHosts. That method keeps
 * the trailing dot-separated labels up to a depth set by level, and one more label when the host
 * ends in a listed two-letter suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVia.Core.Interfaces;

namespace TorroVia.Core.Helper
{
  public static class CookieHelper
  {
    private static string[] _knownCcSLDs = { ".at", ".au", ".br", ".es", ".fr", ".hu", ".il", ".in", ".jp", ".kr", ".lk", ".nz", ".pk", ".ru", ".th", ".tr", ".tt", ".ua", ".uk", ".us", ".za", ".zm" };

    public static IEnumerable<string> GetDistinctDomains(this ICookieInformationProvider cookieProvider, int level = 1)
    {
      return GetDomainsFromHosts(cookieProvider.GetDistinctHosts(), level);
    }

    public static IEnumerable<string> GetDomainsFromHosts(IEnumerable<string> hosts, int level = 1)
    {
      var domains = new List<string>();
      foreach (string host in hosts.Where(h => !string.IsNullOrWhiteSpace(h)))
      {
        // With level 1, a host ending in .uk passes 3 to LastIndexOfNth, and a host ending in .com
        // passes 2.
        var ccExtensionLength = _knownCcSLDs.Contains(StringHelper.Right(host, 3)) ? 2 : 1;
        var startIndex = StringHelper.LastIndexOfNth(host, '.', level + ccExtensionLength);
        // When no such dot is found, the whole host is kept. Surrounding dots are then trimmed and
        // blank results are dropped.
        var domain = startIndex >= 0 ? host.Substring(startIndex + 1) : host;
        domain = domain.Trim('.');
        if (!string.IsNullOrWhiteSpace(domain))
        {
          domains.Add(domain);
        }
      }
      // Duplicates are removed and the result is sorted with the default string comparer.
      return domains.Distinct().OrderBy(x => x);
    }

    public static string BuildWhereClauseFromExcludedDomains(IEnumerable<string> excludedDomains, string hostColumnName)
    {
      if (excludedDomains != null && excludedDomains.Any())
      {
        // Example: a.com becomes \b(?<!-)a\.com$. This matches sub.a.com but not x-a.com, because
        // the lookbehind rejects a match that starts right after a hyphen.
        var sqlPattern = excludedDomains.Select(domain => @"\b(?<!-)" + domain.Replace(".", "\\.") + "$");
        var pattern = string.Join("|", sqlPattern);
        // The alternatives are joined with | and embedded double quotes are doubled, giving for
        // example host NOT REGEXP "...". Null or empty input returns null instead of a clause.
        return hostColumnName + " NOT REGEXP \"" + pattern.Replace("\"", "\"\"") + "\"";
      }
      return null;
    }
  }
}
