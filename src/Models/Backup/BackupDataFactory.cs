/*
 * Builds BackupData objects. Create reuses the entry's own BackupDataInfo object instead of
 * copying it. CreateFromFile stores the file's last write time with location type File.
 * CreateFromSetting stamps the current local time with location type Setting.
 */
using System;
using System.IO;
using TorroVia.Core.Enums;

namespace TorroVia.Core.Models.Backup
{
  public static class BackupDataFactory
  {
    internal static BackupData Create(BackupEntry backupEntry, byte[] content)
    {
      return new BackupData(content, backupEntry.BackupDataInfo);
    }

    internal static BackupData CreateFromFile(BackupDataType backupDataType, string profileId, byte[] content, string backupLocation, DateTime lastWriteTime)
    {
      return new BackupData(content, new BackupDataInfo(backupDataType, backupLocation, BackupLocationType.File, lastWriteTime, profileId));
    }

    public static BackupData CreateFromSetting(BackupDataType backupDataType, string profileId, byte[] content, string backupLocation)
    {
      return new BackupData(content, new BackupDataInfo(backupDataType, backupLocation, BackupLocationType.Setting, DateTime.Now, profileId));
    }
  }
}
