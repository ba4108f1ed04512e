/*
 * Mutable metadata for one backed-up item: its data type, relative location, location kind, last
 * write time and profile identifier. The obsolete parameterless constructor exists only so
 * deserialization can fill the settable properties afterwards.
 */
using System;
using TorroVia.Core.Enums;

namespace TorroVia.Core.Models.Backup
{
  public class BackupDataInfo
  {
    public BackupDataType BackupDataType { get; set; }
    public string BackupLocation { get; set; }
    public BackupLocationType BackupLocationType { get; set; }
    public DateTime LastWriteTime { get; set; }
    public string ProfileId { get; set; }

    [Obsolete("Do not use. Only here for deserialization.")]
    internal BackupDataInfo()
    {
    }

    internal BackupDataInfo(BackupDataType backupDataType, string backupLocation, BackupLocationType backupLocationType, DateTime lastWriteTime, string profileId)
    {
      BackupDataType = backupDataType;
      BackupLocation = backupLocation;
      BackupLocationType = backupLocationType;
      LastWriteTime = lastWriteTime;
      ProfileId = profileId;
    }
  }
}
