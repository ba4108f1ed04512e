using System.Linq;
using TorroVia.Core.Interfaces;

namespace TorroVia.Core.Models.Extensions
{
    public class BrowserExtensionInfoProvider : IBrowserExtensionInfoProvider
    {
        private readonly IBrowser _browser;

        public BrowserExtensionInfoProvider(IBrowser browser)
        {
            _browser = browser;
        }

        /// <summary>
        /// Checks if an extension is active in all Profiles.
        /// </summary>
        /// <param name="extensionId">The id from the Extension to test for</param>
        /// <param name="checkForAllProfiles">If true all profiles have to be active. If false at least one.</param>
        /// <returns>True if active, false if not</returns>
        public bool IsExtensionActive(string extensionId, bool checkForAllProfiles)
        {
            var profileCheck = false;
            var profiles = _browser.GetProfiles();
            var extensionProfiles = profiles.Where(p => p is IExtensionInfoProvider);
            foreach (var profile in extensionProfiles)
            {
                if (!(profile is IExtensionInfoProvider provider))
                {
                    continue;
                }

                if (!provider.IsExtensionActive(extensionId))
                {
                    if (checkForAllProfiles)
                    {
                        return false;
                    }

                    continue;
                }

                profileCheck = true;
            }

            return profileCheck;
        }

        /// <summary>
        /// Checks if an extension is installed in all Profiles.
        /// </summary>
        /// <param name="extensionId">The id from the Extension to test for</param>
        /// <param name="checkForAllProfiles">If true all profiles have to be active. If false at least one.</param>
        /// <returns>True if active, false if not</returns>
        public bool IsExtensionInstalled(string extensionId, bool checkForAllProfiles)
        {
            var profileCheck = false;
            var profiles = _browser.GetProfiles();
            var extensionProfiles = profiles.Where(p => p is IExtensionInfoProvider);
            foreach (var profile in extensionProfiles)
            {
                if (!(profile is IExtensionInfoProvider provider))
                {
                    continue;
                }

                if (!provider.IsExtensionInstalled(extensionId))
                {
                    if (checkForAllProfiles)
                    {
                        return false;
                    }

                    continue;
                }

                profileCheck = true;
            }

            return profileCheck;
        }
    }
}
