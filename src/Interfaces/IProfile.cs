/*
 * A browser profile: its name, path, default and relative flags, and cookie access.
 */
namespace TorroVia.Core.Interfaces {
    public interface IProfile {
        string Name { get; set; }
        string FullPath { get; set; }
        bool IsDefault { get; set; }
        bool IsRelative { get; set; }
        ICookieInformationProvider CookieProvider { get; }
    }
}
