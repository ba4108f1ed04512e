/*
 * Holds a database name with two command strings: one that performs the cleaning and one that
 * checks whether the data is already cleaned.
 */
namespace TorroVia.Core.Models.Cleaning
{
    public class CleaningCommand
    {
        public CleaningCommand(string database, string doCleaningCommand, string isCleanedCommand)
        {
            Database = database;
            DoCleaningCommand = doCleaningCommand;
            IsCleanedCommand = isCleanedCommand;
        }

        public string Database { get; set; }
        public string DoCleaningCommand { get; set; }
        public string IsCleanedCommand { get; set; }
    }
}
