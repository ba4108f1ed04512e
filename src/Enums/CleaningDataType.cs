/*
 * Names the kinds of browser data that a cleaning run can remove.
 */
namespace TorroVia.Core.Enums
{
    public enum CleaningDataType
    {
        DownloadList,
        Password,
        Cache,
        DomCookie,
        History,
        Cookies,
        FormData,
        OfflineContent,
        SiteData
    }
}
