namespace TorroVia.Core.Interfaces {
    public interface IExtensionInfoProvider {
        /// <summary>
        /// Checks if the extension with the id <see cref="extensionId"/> is installed for a given profile. The searched Profile is determined by the the implementing class
        /// </summary>
        /// <param name="extensionId">Id of the extension to be searched</param>
        /// <returns>If the extension <see cref="extensionId"/> is installed</returns>
        bool IsExtensionInstalled(string extensionId);

        /// <summary>
        /// Checks if the extension with the id <see cref="extensionId"/> is active for a given profile. The searched Profile is determined by the the implementing class
        /// </summary>
        /// <param name="extensionId">Id of the extension to be searched</param>
        /// <returns>If the extension <see cref="extensionId"/> is active</returns>
        bool IsExtensionActive(string extensionId);
    }
}
