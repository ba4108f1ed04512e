namespace TorroVia.Core.Models.Backup {
    public enum RestoreResult : int {
        Successful = 0,
        Failed = 1,
        BadPassword = 2
    }
}
