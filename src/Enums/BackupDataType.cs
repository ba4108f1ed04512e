/*
 * Names the kinds of browser data that a backup can cover.
 */
namespace TorroVia.Core.Enums
{
    public enum BackupDataType
    {
        Bookmark,
        Setting,
        Cookie,
        History,
        Password,
        Formdata,
        Extension,
        Certificate
    }
}
