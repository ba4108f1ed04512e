/*
 * Extends file backup with whole folders inside a profile. GetBackupData first backs up the
 * configured file names, then every file found recursively under each configured folder, reusing
 * GetBackupDataFromFiles for both.
 */
using System.Collections.Generic;
using System.IO;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Backup
{
  public abstract class FileAndFolderBackupStrategyBase : FileBackupStrategyBase
  {
    private readonly string[] _folderNames;

    public FileAndFolderBackupStrategyBase(BackupDataType backupDataType, string[] fileNames, string[] folderNames, ICytaLin log) : base(backupDataType, fileNames, log)
    {
      _folderNames = folderNames;
    }

    public override List<BackupData> GetBackupData(IProfile profile)
    {
      if (profile == null)
      {
        // A null profile gives null, not an empty list.
        return null;
      }
      List<BackupData> returnValue = new List<BackupData>();
      returnValue.AddRange(GetBackupDataFromFiles(profile, _fileNames));
      returnValue.AddRange(GetBackupDataFromDirectories(profile));
      return returnValue;
    }

    private IEnumerable<BackupData> GetBackupDataFromDirectories(IProfile profile)
    {
      List<BackupData> returnValue = new List<BackupData>();
      foreach (string folderName in _folderNames)
      {
        string fullFolderPath = Path.Combine(profile.FullPath, folderName);
        // Missing folders are skipped. Errors while enumerating files are not caught here, unlike
        // errors while reading files.
        if (Directory.Exists(fullFolderPath))
        {
          List<string> fileNames = new List<string>();
          string[] files = Directory.GetFiles(fullFolderPath, "*", SearchOption.AllDirectories);
          foreach (string file in files)
          {
            // Turns each found path back into a path relative to the profile. Example: profile P,
            // folder Extensions and file P\Extensions\a\1.js give Extensions\a\1.js.
            fileNames.Add(Path.Combine(folderName, file.Substring(fullFolderPath.Length).TrimStart(Path.DirectorySeparatorChar)));
          }
          returnValue.AddRange(GetBackupDataFromFiles(profile, fileNames.ToArray()));
        }
      }
      return returnValue;
    }
  }
}
