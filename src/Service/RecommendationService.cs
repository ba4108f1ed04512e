/*
 * Keeps recommended values for browser settings and cleaning types, as booleans or integers. They
 * sit in memory caches backed by a storage endpoint with three dictionary sections. Storage keys
 * are lowercased enum names, so SettingType.BlockPopups is stored as "blockpopups". The
 * constructor fills the caches once. Getters answer from the cache or, with skipCache, from
 * storage, then fall back to fixed defaults. Setters update storage and then the cache.
 */
using TorroVia.Core.Enums;
using TorroVia.Core.Models.Storage;
using CytaLin.Commons.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TorroVia.Core.Endpoint;

namespace TorroVia.Core.Service
{
    public class RecommendationService
    {
        /// <summary>
        /// The lock is static, so storage reads and writes from every instance are serialized. Each
        /// single read or write is guarded, but a setter's read and its later write are taken as
        /// separate steps.
        /// </summary>
        private static readonly object _storageLock = new object();
        private readonly ICytaLin _log;
        private readonly StorageEndpoint<RecommendationStorage> _storageEndpoint;
        /// <summary>
        /// The caches hold values loaded at construction plus values set through this instance.
        /// Changes that others write to storage are seen only with skipCache.
        /// </summary>
        private readonly Dictionary<CleaningDataType, bool> _cleaningRecommendationCache = new Dictionary<CleaningDataType, bool>();
        private readonly Dictionary<SettingType, bool> _boolRecommendationCache = new Dictionary<SettingType, bool>();
        private readonly Dictionary<SettingType, int> _intRecommendationCache = new Dictionary<SettingType, int>();

        public RecommendationService(ICytaLin log,StorageEndpoint<RecommendationStorage> storageEndpoint)
        {
            _log = log;
            _storageEndpoint = storageEndpoint;
            InitRecommendations();
            _log?.Info("Initialized Recommendation Service");
        }

        public bool GetBoolRecommendation(SettingType settingType, bool skipCache = false)
        {
            // Reading storage directly leaves the cache as it is. A missing key or a missing
            // section falls through to the default.
            if (skipCache)
            {
                var typeString = settingType.ToString().ToLower();
                var recommendationsFromFile = ReadBoolRecommendationsFromFile();
                if (recommendationsFromFile != null && recommendationsFromFile.ContainsKey(typeString))
                    return recommendationsFromFile[typeString];
            }
            else
            {
                // Without skipCache, storage is never consulted; a setting absent from the cache
                // gets its default.
                if (_boolRecommendationCache.ContainsKey(settingType))
                    return _boolRecommendationCache[settingType];
            }

            return GetDefaultBoolRecommendation(settingType);
        }

        public int GetIntRecommendation(SettingType settingType, bool skipCache = false)
        {
            // Same order as the bool getter: storage when skipCache is set, otherwise the cache,
            // then the integer default.
            if (skipCache)
            {
                var typeString = settingType.ToString().ToLower();
                var recommendationsFromFile = ReadIntRecommendationsFromFile();
                if (recommendationsFromFile != null && recommendationsFromFile.ContainsKey(typeString))
                    return recommendationsFromFile[typeString];
            }
            else if (_intRecommendationCache.ContainsKey(settingType))
                return _intRecommendationCache[settingType];

            return GetDefaultIntRecommendation(settingType);
        }

        public void SetBoolRecommendation(SettingType settingType, bool recommendedValue)
        {
            // Reads the whole bool section, changes one key and writes the section back. If
            // storage has no bool section, nothing is written and the value lives only in this
            // cache until the service is created again.
            var typeString = settingType.ToString().ToLower();
            var updatedBoolRecommendations = ReadBoolRecommendationsFromFile();
            if (updatedBoolRecommendations != null)
            {
                if (updatedBoolRecommendations.ContainsKey(typeString))
                    updatedBoolRecommendations[typeString] = recommendedValue;
                else
                    updatedBoolRecommendations.Add(typeString, recommendedValue);
                WriteBoolRecommendationsToFile(updatedBoolRecommendations);
            }
            _boolRecommendationCache[settingType] = recommendedValue;
        }

        /// <summary>
        /// Works like SetBoolRecommendation on the integer section, with the same cache-only
        /// outcome when that section is missing.
        /// </summary>
        public void SetIntRecommendation(SettingType settingType, int recommendedValue)
        {
            var typeString = settingType.ToString().ToLower();
            var updatedIntRecommendations = ReadIntRecommendationsFromFile();
            if (updatedIntRecommendations != null)
            {
                if (updatedIntRecommendations.ContainsKey(typeString))
                    updatedIntRecommendations[typeString] = recommendedValue;
                else
                    updatedIntRecommendations.Add(typeString, recommendedValue);
                WriteIntRecommendationsToFile(updatedIntRecommendations);
            }
            _intRecommendationCache[settingType] = recommendedValue;
        }

        /// <summary>
        /// Settings not listed here, including those that only have an integer meaning, default to
        /// false.
        /// </summary>
        public bool GetDefaultBoolRecommendation(SettingType settingType)
        {
            switch (settingType)
            {
                case SettingType.BlockPopups:
                case SettingType.SaveHistory:
                case SettingType.SavePasswords:
                case SettingType.DomCookies:
                case SettingType.TrackingProtection:
                case SettingType.BlockDangerousDownloads:
                case SettingType.WarnAboutSoftware:
                case SettingType.Cryptominers:
                case SettingType.Fingerprinters:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same lookup order as the setting getters, but on the cleaning section and cache.
        /// </summary>
        public bool GetCleaningRecommendation(CleaningDataType cleaningDataType, bool skipCache = false)
        {
            if (skipCache)
            {
                var typeString = cleaningDataType.ToString().ToLower();
                var recommendationsFromFile = ReadCleaningRecommendationsFromFile();
                if (recommendationsFromFile != null && recommendationsFromFile.ContainsKey(typeString))
                    return recommendationsFromFile[typeString];
            }
            else if (_cleaningRecommendationCache.ContainsKey(cleaningDataType))
                return _cleaningRecommendationCache[cleaningDataType];

            return GetDefaultCleaningRecommendation(cleaningDataType);
        }

        /// <summary>
        /// Works like SetBoolRecommendation on the cleaning section.
        /// </summary>
        public void SetCleaningRecommendation(CleaningDataType cleaningDataType, bool recommendedValue)
        {
            var typeString = cleaningDataType.ToString().ToLower();
            var updatedCleaningRecommendations = ReadCleaningRecommendationsFromFile();
            if (updatedCleaningRecommendations != null)
            {
                if (updatedCleaningRecommendations.ContainsKey(typeString))
                    updatedCleaningRecommendations[typeString] = recommendedValue;
                else
                    updatedCleaningRecommendations.Add(typeString, recommendedValue);
                WriteCleaningRecommendationsToFile(updatedCleaningRecommendations);
            }
            _cleaningRecommendationCache[cleaningDataType] = recommendedValue;
        }

        /// <summary>
        /// Every cleaning type defaults to true except Password.
        /// </summary>
        public bool GetDefaultCleaningRecommendation(CleaningDataType cleaningDataType)
        {
            return cleaningDataType != CleaningDataType.Password;
        }

        /// <summary>
        /// Writing empty dictionaries rather than null makes later getters fall back to defaults.
        /// Later setters also find a section to add to and persist. Each of the three writes reads
        /// and rewrites the whole storage object.
        /// </summary>
        public void ResetToDefault()
        {
            _boolRecommendationCache.Clear();
            _cleaningRecommendationCache.Clear();
            _intRecommendationCache.Clear();

            WriteBoolRecommendationsToFile(new Dictionary<string, bool>());
            WriteCleaningRecommendationsToFile(new Dictionary<string, bool>());
            WriteIntRecommendationsToFile(new Dictionary<string, int>());
            _log?.Info("Recommendation reseted");
        }

        /// <summary>
        /// Bool and integer values are stored apart, so TrackingProtection has the bool default
        /// true and, independently, the integer default 0. Settings without an integer default get
        /// -1.
        /// </summary>
        public int GetDefaultIntRecommendation(SettingType settingType)
        {
           switch(settingType)
            {
                case SettingType.ReferrerHeader:
                case SettingType.TrackingProtection:
                    return 0;
                case SettingType.Cookies:
                case SettingType.TrackingContent:
                    return 1;
                case SettingType.TrackingPrevention:
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Initializes browser recommendation cache from file.
        /// </summary>
        private void InitRecommendations()
        {
            // Stored keys are matched to enum names ignoring case, so "BlockPopups" and
            // "blockpopups" both load. Keys that name no enum value are skipped.
            var savedBoolRecommendations = ReadBoolRecommendationsFromFile();
            foreach (var savedBoolRecommendation in savedBoolRecommendations ?? new Dictionary<string, bool>())
                foreach (SettingType settingType in Enum.GetValues(typeof(SettingType)))
                    if (settingType.ToString().Equals(savedBoolRecommendation.Key, StringComparison.OrdinalIgnoreCase))
                        _boolRecommendationCache.Add(settingType, savedBoolRecommendation.Value);

            var savedCleaningRecommendations = ReadCleaningRecommendationsFromFile();
            foreach (var savedCleaningRecommendation in savedCleaningRecommendations ?? new Dictionary<string, bool>())
                foreach (CleaningDataType cleaningDataType in Enum.GetValues(typeof(CleaningDataType)))
                    if (cleaningDataType.ToString().Equals(savedCleaningRecommendation.Key, StringComparison.OrdinalIgnoreCase))
                        _cleaningRecommendationCache.Add(cleaningDataType, savedCleaningRecommendation.Value);

            var savedIntRecommendations = ReadIntRecommendationsFromFile();
            foreach (var savedIntRecommendation in savedIntRecommendations ?? new Dictionary<string, int>())
                foreach (SettingType settingType in Enum.GetValues(typeof(SettingType)))
                    if (settingType.ToString().Equals(savedIntRecommendation.Key, StringComparison.OrdinalIgnoreCase))
                        _intRecommendationCache.Add(settingType, savedIntRecommendation.Value);
        }

        private Dictionary<string, bool> ReadBoolRecommendationsFromFile()
        {
            lock (_storageLock)
            {
                return _storageEndpoint.Read().BoolRecommendations;
            }
        }

        /// <summary>
        /// Reads the whole storage object and replaces only the bool section before writing it
        /// back, so the other two sections keep their stored content.
        /// </summary>
        private void WriteBoolRecommendationsToFile(Dictionary<string, bool> entries)
        {
            lock (_storageLock)
            {
                var recommendationStorage = _storageEndpoint.Read();
                recommendationStorage.BoolRecommendations = entries;
                _storageEndpoint.Write(recommendationStorage);
            }
        }

        private Dictionary<string, int> ReadIntRecommendationsFromFile()
        {
            lock (_storageLock)
            {
                return _storageEndpoint.Read().IntRecommendations;
            }
        }

        /// <summary>
        /// Replaces only the integer section of a freshly read storage object.
        /// </summary>
        private void WriteIntRecommendationsToFile(Dictionary<string, int> entries)
        {
            lock (_storageLock)
            {
                var recommendationStorage = _storageEndpoint.Read();
                recommendationStorage.IntRecommendations = entries;
                _storageEndpoint.Write(recommendationStorage);
            }
        }

        private Dictionary<string, bool> ReadCleaningRecommendationsFromFile()
        {
            lock (_storageLock)
            {
                return _storageEndpoint.Read().CleaningRecommendations;
            }
        }

        /// <summary>
        /// Replaces only the cleaning section of a freshly read storage object.
        /// </summary>
        private void WriteCleaningRecommendationsToFile(Dictionary<string, bool> entries)
        {
            lock (_storageLock)
            {
                var recommendationStorage = _storageEndpoint.Read();
                recommendationStorage.CleaningRecommendations = entries;
                _storageEndpoint.Write(recommendationStorage);
            }
        }
    }
}
