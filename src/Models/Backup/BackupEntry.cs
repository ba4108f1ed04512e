/*
 * Links a backup item's metadata to a browser type and a file identifier. The deserialization
 * constructor creates an empty BackupDataInfo, so that property is never null before it gets
 * filled.
 */
using System;
using TorroVia.Core.Enums;

namespace TorroVia.Core.Models.Backup
{
  public class BackupEntry
  {
    public BrowserType BrowserType { get; set; }
    public string FileId { get; set; }
    public BackupDataInfo BackupDataInfo { get; set; }

    [Obsolete("Do not use. Only here for deserialization.")]
    internal BackupEntry()
    {
      BackupDataInfo = new BackupDataInfo();
    }

    internal BackupEntry(BackupDataInfo backupDataInfo, BrowserType browserType, string fileId)
    {
      BackupDataInfo = backupDataInfo;
      BrowserType = browserType;
      FileId = fileId;
    }
  }
}
