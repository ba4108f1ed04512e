/*
 * Persists one object of type T as JSON in a single file under a folder, using long-path-aware
 * helpers. Read never throws: a missing file, a null deserialization result or any exception all
 * yield a fresh new T(), which is why T needs a parameterless constructor. Write reports failure
 * through its return value instead of throwing.
 */
using System;
using AlbeLix;
using AlbeLix.Helper;
using CytaLin.Commons.Interfaces;
using ZetaLongPaths;

namespace TorroVia.Core.Endpoint
{
    public class StorageEndpoint<T> where T : new()
    {
        private readonly ICytaLin _log;
        private readonly string _sourceFolder;
        private readonly string _storageFullFilePath;

        public StorageEndpoint(ICytaLin log, string sourceFolder, string fileName)
        {
            // Only the folder is validated; fileName is combined as given.
            if (string.IsNullOrEmpty(sourceFolder))
            {
                throw new ArgumentException("Source folder must not be empty", nameof(sourceFolder));
            }

            _log = log;
            _sourceFolder = sourceFolder;
            _storageFullFilePath = ZlpPathHelper.Combine(_sourceFolder, fileName);
        }

        public T Read()
        {
            try
            {
                if (!ZlpIOHelper.FileExists(_storageFullFilePath))
                {
                    return new T();
                }

                ZlpIOHelper.CreateDirectory(_sourceFolder);
                var result = SerializationHelper.JsonDeserializeFromFile<T>(_storageFullFilePath);
                return result ?? new T();
            }
            catch (Exception ex)
            {
                _log?.Error("Error reading storage", ex);
                return new T();
            }
        }

        /// <summary>
        /// Returns false for null data, or when creating the folder or serializing fails. The
        /// exception is logged, not rethrown.
        /// </summary>
        public bool Write(T data)
        {
            try
            {
                if (data == null)
                {
                    _log?.Error("Data must not be null");
                    return false;
                }

                // The folder is created first, so writing into a folder that does not exist yet
                // still succeeds.
                ZlpIOHelper.CreateDirectory(_sourceFolder);
                SerializationHelper.JsonSerializeToFile(data, _storageFullFilePath);
            }
            catch (Exception ex)
            {
                _log?.Error("Error writing storage", ex);
                return false;
            }

            return true;
        }
    }
}
