/*
 * Outcome of a backup restore, with wrong passwords reported as their own case.
 */
namespace TorroVia.Core.Models.Backup {
    public enum RestoreResult {
        Successful = 0,
        Failed = 1,
        BadPassword = 2
    }
}
