/*
 * Chooses whether cleaning empties a folder or also deletes the folder.
 */
namespace TorroVia.Core.Enums
{
    public enum FolderStrategyType
    {
        DeleteFolderContentOnly,
        DeleteFolderAndContent
    }
}
