/*
 * Asks whether an extension with a given id is installed or active in the browser.
 */
namespace TorroVia.Core.Interfaces {
    public interface IBrowserExtensionInfoProvider {
        bool IsExtensionInstalled(string extensionId, bool checkForAllProfiles);
        bool IsExtensionActive(string extensionId, bool checkForAllProfiles);
    }
}
