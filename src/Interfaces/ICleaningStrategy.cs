/*
 * Contract for cleaning one CleaningDataType: it reports the cleaned state and a recommendation,
 * cleans, and refreshes.
 */
using TorroVia.Core.Enums;

namespace TorroVia.Core.Interfaces {
    public interface ICleaningStrategy {
        CleaningDataType CleaningDataType { get; }

        bool GetRecommendation();
        bool IsCleaned { get; }

        bool CleanUp();

        void Refresh();
    }
}
