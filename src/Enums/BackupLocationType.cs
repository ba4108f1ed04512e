/*
 * Names the two kinds of place where backup data can be stored.
 */
namespace TorroVia.Core.Enums
{
    public enum BackupLocationType
    {
        File,
        Setting
    }
}
