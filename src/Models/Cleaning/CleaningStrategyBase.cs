/*
 * Base class for cleaning strategies that pairs a CleaningDataType with the browser's cleaning
 * recommendation for that type. Subclasses supply IsAllCleaned and DoCleanUp. Refresh caches the
 * result of the check in IsCleaned, and CleanUp runs the cleanup.
 */
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cleaning
{
    public abstract class CleaningStrategyBase : ICleaningStrategy
    {
        protected readonly ICytaLin _log;
        protected readonly IBrowser _browser;
        public CleaningDataType CleaningDataType { get; }
        public bool IsCleaned { get; protected set; }

        protected CleaningStrategyBase(IBrowser browser, CleaningDataType cleaningDataType, ICytaLin log)
        {
            _browser = browser;
            _log = log;
            CleaningDataType = cleaningDataType;
        }

        public bool GetRecommendation()
        {
            return _browser.GetRecommendationService().GetCleaningRecommendation(CleaningDataType);
        }

        public virtual void Refresh()
        {
            // While the browser is running, the check is skipped and IsCleaned keeps its previous
            // value, which is false before any refresh has run.
            if (_browser.IsActive())
            {
                return;
            }

            IsCleaned = IsAllCleaned();
        }

        public virtual bool CleanUp()
        {
            return DoCleanUp();
        }

        protected abstract bool IsAllCleaned();

        protected abstract bool DoCleanUp();
    }
}
