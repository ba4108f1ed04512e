/*
 * Groups child cleaning strategies under one data type. Subclasses add children in
 * InitCleaningStrategies. The base constructor calls it, so the derived constructor body has not
 * run yet at that point.
 */
using System.Collections.Generic;
using System.Linq;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cleaning
{
  public abstract class MultiCleaningStrategy : CleaningStrategyBase
  {
    protected abstract void InitCleaningStrategies(List<ICleaningStrategy> cleaningStrategies);
    private readonly List<ICleaningStrategy> _cleaningStrategies = new List<ICleaningStrategy>();

    protected MultiCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType, ICytaLin log) : base(browser, cleaningDataType, log)
    {
      InitCleaningStrategies(_cleaningStrategies);
    }

    public override void Refresh()
    {
      // While the browser is active, Refresh does nothing, neither for the children nor for the
      // base.
      if (!_browser.IsActive())
      {
        _cleaningStrategies.ForEach(s => { s.Refresh(); });
        base.Refresh();
        return;
      }
    }

    protected override bool DoCleanUp()
    {
      // ToList runs CleanUp on every child before All checks the results, so one failure does not
      // skip the rest.
      return _cleaningStrategies.Select(s => s.CleanUp()).ToList().All(cleaned => cleaned);
    }

    protected override bool IsAllCleaned()
    {
      // Stops at the first child that is not cleaned.
      return _cleaningStrategies.All(s => s.IsCleaned);
    }
  }
}
