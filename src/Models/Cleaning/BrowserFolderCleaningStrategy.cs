/*
 * Cleaning strategy for folders under one browser path. Each configured folder gets its own
 * strategy type, which is applied during cleanup and used again when checking that the folder is
 * clean.
 */
using System.IO;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cleaning
{
    public class BrowserFolderCleaningStrategy : FolderCleaningStrategy
    {
        private string _browserPath;

        public BrowserFolderCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType,
            FolderStrategy[] folderStrategies, string browserPath, ICytaLin log) : base(browser, cleaningDataType,
            folderStrategies, log)
        {
            _browserPath = browserPath;
        }

        protected override bool CleanUpFolders()
        {
            var success = true;
            // When no folders are configured there is nothing to do, and that counts as success.
            if (_folderStrategies == null || _folderStrategies.Length == 0)
            {
                return success;
            }

            foreach (var folderStrategy in _folderStrategies)
            {
                // Failures are accumulated with &= instead of returning early, so every folder is
                // processed even after one fails.
                success &= ClearFolder(Path.Combine(_browserPath, folderStrategy.FolderName), folderStrategy.FolderStrategyType,
                    _log);
            }

            return success;
        }

        protected override bool AreFoldersCleaned()
        {
            var success = true;
            if (_folderStrategies == null || _folderStrategies.Length == 0)
            {
                return success;
            }

            foreach (var folderStrategy in _folderStrategies)
            {
                // Unlike cleanup, the check stops at the first folder that is not clean.
                if (!IsFolderClean(Path.Combine(_browserPath, folderStrategy.FolderName),
                    folderStrategy.FolderStrategyType))
                {
                    return false;
                }
            }

            return success;
        }
    }
}
