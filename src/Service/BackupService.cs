/*
 * Builds backups of browser profile data and restores chosen parts of them, leaving storage to a
 * BackupEndpoint. CreateBackup asks every backup strategy of each browser for data on every
 * profile and tags each piece with a new GUID that links its metadata entry to its content. It
 * stores both through the endpoint and then prunes automatic backups beyond the maximum.
 * RestoreBackup selects entries by browser type and data type, fetches each with the password, and
 * hands it to the matching strategy and profile.
 */
using TorroVia.Core.Endpoint;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using TorroVia.Core.Models.Backup;
using CytaLin.Commons.Interfaces;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorroVia.Core.Service
{
    public class BackupService
    {
        private BackupEndpoint _backupEndpoint;
        private readonly int _maxBackups;
        private readonly ICytaLin _log;

        /// <summary>
        /// maxBackups limits only automatic backups; manual backups are never counted or deleted
        /// here.
        /// </summary>
        public BackupService(BackupEndpoint backupEndpoint, int maxBackups, ICytaLin log)
        {
            _backupEndpoint = backupEndpoint;
            _maxBackups = maxBackups;
            _log = log;
        }

        /// <summary>
        /// A null endpoint is refused with false, and the current endpoint stays in use.
        /// </summary>
        public bool ChangeBackupEndpoint(BackupEndpoint backupEndpoint)
        {
            if (backupEndpoint == null)
            {
                return false;
            }
            _backupEndpoint = backupEndpoint;
            return true;
        }

        public List<BackupData> LoadBackupData(IBrowser browser)
        {
            List<BackupData> backupData = new List<BackupData>();

            List<IProfile> selectedProfiles = browser.GetProfiles().ToList();

            List<IBackupStrategy> selectedBackupTypes = browser.GetBackupStrategies();

            // With no profiles or no strategies the result is an empty list, not null.
            if (selectedProfiles == null || selectedProfiles.Count == 0 ||
                selectedBackupTypes == null || selectedBackupTypes.Count == 0)
            {
                return backupData;
            }

            // Every strategy runs against every profile. Two profiles and three strategies give
            // six GetBackupData calls, whose results are appended in profile order.
            foreach (IProfile profile in selectedProfiles)
            {
                foreach (IBackupStrategy backupType in selectedBackupTypes)
                {
                    backupData.AddRange(backupType.GetBackupData(profile));
                }
            }

            return backupData;
        }

        /// <summary>
        /// Creates a new backup file.
        /// </summary>
        /// <param name="browsers">List of browsers that should be a part of the backup</param>
        /// <param name="password">Password for backup encryption, if null or whitespace backup is not encrypted</param>
        /// <param name="isAutomatic">True if backup was made automatic, false if it is a manual backup</param>
        /// <returns>Success of backup creation</returns>
        public bool CreateBackup(List<IBrowser> browsers, string password, bool isAutomatic)
        {
            try
            {
                // The encrypted flag is true only when the password contains a non-whitespace
                // character.
                BackupMetaData backupMetaData = BackupMetaDataFactory.Create(
                    DateTime.Now,
                    !string.IsNullOrWhiteSpace(password),
                    browsers,
                    isAutomatic);

                Dictionary<string, byte[]> source = new Dictionary<string, byte[]>();

                foreach (IBrowser browser in browsers)
                {
                    // A failure while loading any one browser ends the whole backup with false,
                    // before anything is handed to the endpoint.
                    try
                    {
                        List<BackupData> browserData = LoadBackupData(browser);
                        foreach (BackupData data in browserData)
                        {
                            // The same GUID keys the content in source and is stored in the entry,
                            // which is how the bytes of an entry are found again on restore. A new
                            // GUID per item keeps source.Add from meeting a duplicate key.
                            string id = Guid.NewGuid().ToString();
                            BackupEntry entry = new BackupEntry(data.BackupDataInfo, browser.GetBrowserType(), id);
                            source.Add(id, data.Content);
                            backupMetaData.BackupEntries.Add(entry);
                        }
                    }
                    catch (Exception exception)
                    {
                        _log?.Error(string.Format("Error while loading BackupData for {0}", browser.GetBrowserType()), exception);
                        return false;
                    }
                }

                try
                {
                    _backupEndpoint.AddBackup(backupMetaData, source, backupMetaData.HasPassword ? password : null);
                }
                catch (Exception exception)
                {
                    _log?.Error("Add Backup", exception);
                    return false;
                }

                // The return value also covers pruning: a backup that was stored but whose pruning
                // failed still gives false.
                return DeleteIfNecessary();
            }
            catch (Exception exception)
            {
                _log?.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// Removes the automatic backups beyond the maximum, oldest TimeStamp first. With a maximum
        /// of 5, eight automatic backups drop to five.
        /// </summary>
        private bool DeleteIfNecessary()
        {
            try
            {
                IEnumerable<BackupMetaData> automaticBackups = _backupEndpoint.GetBackups().Where(back => back.IsAutomatic);
                foreach (BackupMetaData oldestBackup in automaticBackups.OrderByDescending(b => b.TimeStamp).Skip(_maxBackups).ToList())
                {
                    _backupEndpoint.DeleteBackup(oldestBackup);
                }
                return true;
            }
            catch (Exception exception)
            {
                _log?.Error("Error while deleting oldest backups", exception);
                return false;
            }
        }

        public List<BackupMetaData> GetBackups()
        {
            return _backupEndpoint.GetBackups();
        }

        public void DeleteBackup(BackupMetaData backupMetaData)
        {
            _backupEndpoint.DeleteBackup(backupMetaData);
        }

        /// <summary>
        /// Restores all selected backups from the backup file.
        /// </summary>
        /// <param name="backup">Backup that should be restored</param>
        /// <param name="restoreDataRequest">List of RestoreRequest for the backup archive</param>
        /// <param name="password">Password that should be used for the backup archive</param>
        /// <returns>Result of the restoration</returns>
        public RestoreResult RestoreBackup(BackupMetaData backup, List<RestoreDataRequest> restoreDataRequest, string password)
        {
            // Requests and data types are handled in order, and the first entry whose restore is
            // not Successful stops everything and returns that result. Entries restored before it
            // stay restored. An empty request list returns Successful.
            foreach (RestoreDataRequest restoreRequest in restoreDataRequest)
            {
                foreach (BackupDataType dataType in restoreRequest.BackupDataTypes)
                {
                    // An entry must match both the requested browser's type and the data type; all
                    // other entries are skipped.
                    IEnumerable<BackupEntry> matchingEntries =
                        backup.BackupEntries.Where(be => be.BrowserType == restoreRequest.Browser.GetBrowserType() && be.BackupDataInfo.BackupDataType == dataType);
                    foreach (BackupEntry match in matchingEntries)
                    {
                        try
                        {
                            BackupData backupData = _backupEndpoint.GetBackupData(backup, match, password);
                            RestoreResult result = RestoreDataFromBackup(backupData, restoreRequest.Browser);
                            if (result != RestoreResult.Successful)
                            {
                                return result;
                            }
                        }
                        catch (BadPasswordException exception)
                        {
                            // DotNetZip throws BadPasswordException for a wrong archive password,
                            // and this is reported as BadPassword rather than Failed.
                            _log?.Info("Error while .", exception);
                            return RestoreResult.BadPassword;
                        }
                        catch (Exception exception)
                        {
                            _log?.Error("Error while restoring backup.", exception);
                            return RestoreResult.Failed;
                        }
                    }
                }
            }

            return RestoreResult.Successful;
        }

        /// <summary>
        /// Takes the first strategy with a matching data type and the first profile whose Name
        /// equals the entry's ProfileId. When no profile matches, null is passed to the strategy.
        /// When this is called from RestoreBackup, any exception thrown here becomes
        /// RestoreResult.Failed.
        /// </summary>
        public RestoreResult RestoreDataFromBackup(BackupData backupData, IBrowser browser)
        {
            IBackupStrategy strategy = browser.GetBackupStrategies().FirstOrDefault(x => x.GetBackupDataType() == backupData.BackupDataType);
            IProfile profile = browser.GetProfiles().FirstOrDefault(x => x.Name == backupData.ProfileId);

            return strategy.RestoreFromBackup(backupData, profile, browser.GetBrowserType());
        }
    }
}
