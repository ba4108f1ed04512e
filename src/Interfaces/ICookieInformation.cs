/*
 * Read-only view of one browser cookie: its identity, content, security flags and timestamps.
 */
using System;

namespace TorroVia.Core.Interfaces {
    public interface ICookieInformation {
        int Id { get; }
        string Host { get; }
        string Name { get; }
        string Path { get; }
        string Value { get; }
        bool IsSecure { get; }
        bool IsHttpOnly { get; }
        DateTime Created { get; }
        DateTime LastAccessed { get; }
        /// <summary>
        /// Nullable, so a cookie can carry no expiry time.
        /// </summary>
        DateTime? Expires { get; }
    }
}
