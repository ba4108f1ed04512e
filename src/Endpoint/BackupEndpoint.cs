/*
 * Stores browser backups in one directory as pairs of files keyed by the backup timestamp. The
 * metadata is a JSON file named "BrowserBackup_<ticks>" and the data is a password-protected
 * AES-256 zip named "BrowserBackupArchiv_<ticks>", where ticks is TimeStamp.ToFileTimeUtc().
 * AddBackup writes the zip and then the metadata. GetBackups lists and deserializes the metadata
 * files, GetBackupData reopens the matching zip to extract one entry, and DeleteBackup removes
 * both files. Every method rebuilds the file names from the same timestamp, so backups with equal
 * timestamps map to the same file names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorroVia.Core.Models.Backup;
using AlbeLix.Helper;
using CytaLin.Commons.Interfaces;
using Ionic.Zip;

// ReSharper disable PossibleNullReferenceException

namespace TorroVia.Core.Endpoint
{
    public class BackupEndpoint
    {
        /// <summary>
        /// GetBackups searches for "BrowserBackup_*". That pattern does not match archives, because
        /// their names continue with "Archiv" rather than "_".
        /// </summary>
        private const string _backupFileNamePrefix = "BrowserBackup";
        private const string _backupArchiveFileNamePrefix = "BrowserBackupArchiv";
        private readonly string _backupStorageBasePath;
        private readonly ICytaLin _log;

        /// <summary>
        /// Creates the storage directory up front if it is missing, so GetBackups can enumerate it
        /// without checking that it exists.
        /// </summary>
        public BackupEndpoint(ICytaLin log, string backupStorageBasePath)
        {
            _log = log;
            _backupStorageBasePath = backupStorageBasePath;
            if (!Directory.Exists(_backupStorageBasePath))
            {
                _log?.Info($"Backup Storage directory not existing. Creating it now. ({_backupStorageBasePath})");
                Directory.CreateDirectory(_backupStorageBasePath);
            }
        }

        public void AddBackup(BackupMetaData backup, Dictionary<string, byte[]> backupArchiveData, string password)
        {
            var backupJsonFilePath =
                Path.Combine(_backupStorageBasePath, $"{_backupFileNamePrefix}_{backup.TimeStamp.ToFileTimeUtc()}");
            var backupStorageDirectory = new DirectoryInfo(_backupStorageBasePath);
            // Checked again because the directory may have been removed after construction.
            if (!backupStorageDirectory.Exists)
            {
                backupStorageDirectory.Create();
            }

            // The archive must be written first. WriteBackupArchiveZipFile sets
            // backup.ArchivePath, and only afterwards is the metadata serialized, so the JSON
            // records the archive location.
            WriteBackupArchiveZipFile(backup, backupArchiveData, password);
            SerializationHelper.JsonSerializeToFile(backup, backupJsonFilePath);
        }

        /// <summary>
        /// A missing metadata or archive file is skipped, so a partially written or already deleted
        /// backup does not cause an exception here.
        /// </summary>
        public void DeleteBackup(BackupMetaData backup)
        {
            var jsonPath = new FileInfo(Path.Combine(_backupStorageBasePath,
                $"{_backupFileNamePrefix}_{backup.TimeStamp.ToFileTimeUtc()}"));
            var zipPath = new FileInfo(Path.Combine(_backupStorageBasePath,
                $"{_backupArchiveFileNamePrefix}_{backup.TimeStamp.ToFileTimeUtc()}"));
            if (jsonPath.Exists)
            {
                jsonPath.Delete();
            }

            if (zipPath.Exists)
            {
                zipPath.Delete();
            }
        }

        public List<BackupMetaData> GetBackups()
        {
            var result = new List<BackupMetaData>();
            // Each match is deserialized in turn, and the list follows the order that
            // Directory.GetFiles returns.
            var files = Directory.GetFiles(_backupStorageBasePath, $"{_backupFileNamePrefix}_*");
            foreach (var file in files)
            {
                result.Add(SerializationHelper.JsonDeserializeFromFile<BackupMetaData>(file));
            }

            return result;
        }

        public BackupData GetBackupData(BackupMetaData backup, BackupEntry backupEntry, string password)
        {
            return BackupDataFactory.Create(backupEntry, GetFileFromZipArchive(backup, backupEntry, password));
        }

        #region Private Methods

        /// <summary>
        /// Opens the archive derived from backup.TimeStamp and matches entries by
        /// backupEntry.FileId, using the password set on the archive. It extracts the first match
        /// into memory, and First() throws InvalidOperationException when nothing matches.
        /// </summary>
        private byte[] GetFileFromZipArchive(BackupMetaData backup, BackupEntry backupEntry, string password)
        {
            using (var zip = new ZipFile(
                Path.Combine(_backupStorageBasePath,
                    $"{_backupArchiveFileNamePrefix}_{backup.TimeStamp.ToFileTimeUtc()}")))
            {
                zip.Password = password;
                var entries = zip.SelectEntries(backupEntry.FileId);
                using (var ms = new MemoryStream())
                {
                    entries.First().Extract(ms);
                    return ms.ToArray();
                }
            }
        }

        private void WriteBackupArchiveZipFile(BackupMetaData backup, Dictionary<string, byte[]> backupArchiveData,
            string password)
        {
            var backupArchivePath =
                Path.Combine(_backupStorageBasePath, $"{_backupArchiveFileNamePrefix}_{backup.TimeStamp.ToFileTimeUtc()}");
            using (var zip = new ZipFile(backupArchivePath))
            {
                // Encryption and password are set before the entries are added, so each added
                // entry is encrypted with them.
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                zip.Password = password;
                foreach (var backupFile in backupArchiveData)
                {
                    zip.AddEntry(backupFile.Key, backupFile.Value);
                }

                zip.Save();
            }

            // ArchivePath is written back onto the caller's metadata object, which AddBackup then
            // serializes.
            backup.ArchivePath = backupArchivePath;
        }

        #endregion
    }
}
