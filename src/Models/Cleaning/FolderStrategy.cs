/*
 * Names a profile-relative folder and whether cleaning removes only its contents or the folder as
 * well.
 */
using TorroVia.Core.Enums;

namespace TorroVia.Core.Models.Cleaning
{
  public class FolderStrategy
  {
    public string FolderName { get; set; }
    public FolderStrategyType FolderStrategyType { get; set; }

    public FolderStrategy(string folderName, FolderStrategyType folderStrategyType)
    {
      FolderName = folderName;
      FolderStrategyType = folderStrategyType;
    }
  }
}
