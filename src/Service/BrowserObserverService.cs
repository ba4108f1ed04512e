/*
 * Polls the given browsers every five seconds and raises OnBrowserActive or BrowserClosed when a
 * browser type enters or leaves the set of running ones. The timer callback builds the current set
 * on a timer thread. Comparing it with the previous set runs under a lock, so overlapping ticks
 * and Reset do not interleave.
 */
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.Timers;

namespace TorroVia.Core.Service
{
    public class BrowserObserverService
    {
        public delegate void BrowserTypeDelegate(BrowserType browserType);
        public event BrowserTypeDelegate OnBrowserActive;
        public event BrowserTypeDelegate BrowserClosed;

        private readonly ICytaLin _log;
        private readonly List<IBrowser> _browsers;

        private readonly Timer _timer = new Timer();
        private readonly object _lock = new object();
        private readonly int _interval = 5000;
        private HashSet<BrowserType> _activeBrowserTypes = new HashSet<BrowserType>();

        public BrowserObserverService(ICytaLin log, List<IBrowser> browsers)
        {
            _log = log;
            _browsers = browsers;
            // Enabling the timer here starts polling at construction, without Start. Because the
            // known set is empty, the first tick reports every running browser as started. log
            // must not be null, since it is used without a null check.
            _timer.Elapsed += TimerTick;
            _timer.Interval = _interval;
            _timer.Enabled = true;

            _log.Info("BrowserObserverService has been started");
        }

        ~BrowserObserverService()
        {
            _timer.Stop();
        }

        public void Start()
        {
            _timer.Start();
        }

        /// <summary>
        /// Because the set is cleared, after a later Start every running browser is reported as
        /// started again.
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
            Reset();
        }

        public void Reset()
        {
            lock (_lock)
            {
                _activeBrowserTypes.Clear();
            }
        }

        public bool IsActive()
        {
            return _timer.Enabled;
        }

        private void TimerTick(object sender, ElapsedEventArgs e)
        {
            var browserTypes = new HashSet<BrowserType>();

            foreach (var browser in _browsers)
            {
                if (browser.IsActive())
                    browserTypes.Add(browser.GetBrowserType());
            }

            AnalyzeNewActiveBrowsers(browserTypes);
        }

        /// <summary>
        /// Example: with {A} known and {A, B} found, OnBrowserActive fires for B; a later tick
        /// finding only {B} fires BrowserClosed for A. Handlers run on the timer thread while the
        /// lock is held. The found set replaces the known one rather than being merged into it.
        /// </summary>
        private void AnalyzeNewActiveBrowsers(HashSet<BrowserType> browserTypes)
        {
            lock (_lock)
            {
                foreach (var browserType in browserTypes)
                {
                    if (!_activeBrowserTypes.Contains(browserType))
                    {
                        _log.Info($"Browser {browserType} has been started");
                        OnBrowserActive?.Invoke(browserType);
                    }  
                }

                foreach (var activeBrowserType in _activeBrowserTypes)
                {
                    if (!browserTypes.Contains(activeBrowserType))
                    {
                        _log.Info($"Browser {activeBrowserType} has been closed");
                        BrowserClosed?.Invoke(activeBrowserType);
                    }
                }

                _activeBrowserTypes = browserTypes;
            }
        }
    }
}
