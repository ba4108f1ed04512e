/*
 * Drives the process helpers against real processes on a Unix-like system. Sleepers copies
 * /bin/sleep under a random name, starts it through a shell script and waits until the process
 * table lists the expected count. Each test then asks ProcessChecker to find or end processes by
 * that name, and checks the outcome with WaitForExit. Further tests poll a browser observer
 * through TestBrowser.Active, create and remove a throwaway HKCU registry key, and check that the
 * legacy-browser lookup reports nothing found.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using TorroVia.Core.ProcessManager;
using TorroVia.Core.Service;
using Xunit;

namespace TorroVia.Core.Tests
{
    /// <summary>
    /// Starts copies of /bin/sleep under a unique short name, so that ending processes by that name
    /// touches no process but these. Each is started through a script of the same name (Mono names
    /// the processes it starts after the file it was given), which may make it ignore SIGTERM.
    /// </summary>
    public sealed class Sleepers : IDisposable
    {
        private readonly TempDir _dir = new TempDir();
        private readonly List<Process> _started = new List<Process>();
        /// <summary>
        /// "tv" plus 12 hex digits is 14 characters, within the 15 that Linux keeps as a process
        /// name, so a lookup by the full name still matches.
        /// </summary>
        public string Name { get; } = "tv" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public Sleepers(int count, bool ignoreTerm = false)
        {
            var script = Path.Combine(_dir.Path, Name);
            // The copy goes into a bin subfolder so its file name also equals Name. File creates
            // the folder and an empty file, which the copy then overwrites.
            var sleep = _dir.File("bin/" + Name, "");
            File.Copy("/bin/sleep", sleep, true);
            // exec replaces the shell with the sleep copy, so the running process carries Name. A
            // signal set to be ignored stays ignored across exec, so with ignoreTerm the sleep
            // itself ignores SIGTERM. "60" limits how long a leftover process can live.
            File.WriteAllText(script, $"#!/bin/sh\n{(ignoreTerm ? "trap '' TERM\n" : "")}exec {sleep} 60\n");
            // The script must be executable before Process.Start runs it, so this waits for chmod
            // to finish.
            Process.Start("chmod", $"+x {script} {sleep}").WaitForExit();
            for (var i = 0; i < count; i++)
            {
                _started.Add(Process.Start(script));
            }

            // Until tries at most 100 times, 100 ms apart (about 10 s), and never throws, so a
            // slow start only shows up later as a failed assertion.
            Until(() => Process.GetProcessesByName(Name).Length == count);
        }

        public static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Each process gets up to 5 s to end. All stops at the first one that is still running.
        /// </summary>
        public bool AllEnded() => _started.All(p => p.WaitForExit(5000));

        public void Dispose()
        {
            // Only processes still running are killed, so Kill is not called on one that has
            // already exited; the folder is removed afterwards.
            _started.Where(p => !p.HasExited).ToList().ForEach(p => p.Kill());
            _dir.Dispose();
        }
    }

    public class ProcessTests
    {
        [Fact]
        public void IsActiveFindsAStartedProcessOnly()
        {
            using (var sleepers = new Sleepers(1))
            {
                Assert.True(ProcessChecker.IsActive(sleepers.Name));
                // A name with an extra letter must not match, which shows the lookup compares the
                // whole name rather than a prefix.
                Assert.False(ProcessChecker.IsActive(sleepers.Name + "x"));
            }
        }

        [Fact]
        public void KillProcessEndsEveryProcessOfTheName()
        {
            using (var sleepers = new Sleepers(2))
            {
                // Passing a null log shows KillProcess is expected to work without one.
                ProcessChecker.KillProcess(sleepers.Name, null);
                Assert.True(sleepers.AllEnded());
            }
        }

        [Fact]
        public void ExitAndKillProcessEndsThem()
        {
            using (var sleepers = new Sleepers(2, ignoreTerm: true))
            {
                // With SIGTERM ignored, the processes can only end if ExitAndKillProcess goes on
                // to force them.
                ProcessChecker.ExitAndKillProcess(sleepers.Name, new TestLog());
                Assert.True(sleepers.AllEnded());
            }
        }

        [Fact]
        public void ExitProcessEndsAProcessThatEndsWhenAsked()
        {
            using (var sleepers = new Sleepers(1))
            {
                var log = new TestLog();
                // The sleep has no window, so GetWnd is expected to return 0. The empty log
                // afterwards shows a polite end is expected to succeed without logging anything.
                Assert.Equal(0, new WindowHandler().GetWnd(sleepers.Name));
                ProcessChecker.ExitProcess(sleepers.Name, log);
                Assert.True(sleepers.AllEnded());
                Assert.Empty(log.Lines);
            }
        }

        [Fact]
        public void ExitProcessKillsAProcessThatIgnoresTheCloseRequest()
        {
            using (var sleepers = new Sleepers(1, ignoreTerm: true))
            {
                // The process ignores the close request, so it can only end if ExitProcess falls
                // back to killing it.
                ProcessChecker.ExitProcess(sleepers.Name, null);
                Assert.True(sleepers.AllEnded());
            }
        }

        [Fact]
        public void BrowserObserverReportsStartedAndClosedBrowsers()
        {
            using (var dir = new TempDir())
            {
                var chrome = new TestBrowser(dir.Path) { Active = true };
                var edge = new TestBrowser(dir.Path) { Type = BrowserType.MicrosoftEdge };
                var events = new BlockingCollection<string>();
                var observer = new BrowserObserverService(new TestLog(), new List<IBrowser> { chrome, edge });
                observer.OnBrowserActive += type => events.Add("started " + type);
                observer.BrowserClosed += type => events.Add("closed " + type);
                // Each wait lasts up to 12 s. A timeout returns "nothing", so a missing event
                // fails as a wrong string instead of hanging the test.
                string Next() => events.TryTake(out var e, 12000) ? e : "nothing";

                Assert.Equal("started GoogleChrome", Next());
                chrome.Active = false;
                edge.Active = true;
                // The two events may arrive in either order, so both sides are sorted before being
                // compared.
                Assert.Equal(new[] { "closed GoogleChrome", "started MicrosoftEdge" }, new[] { Next(), Next() }.OrderBy(e => e));
                observer.Stop();
                Assert.False(observer.IsActive());
                // After Stop and Start, the browser that is still active is expected to be
                // reported as started again.
                observer.Start();
                Assert.Equal("started MicrosoftEdge", Next());
                observer.Stop();
            }
        }

        [Fact]
        public void RegistryKeysAreFoundInEitherView()
        {
            // A random subkey under HKCU keeps runs apart, and the finally block removes it even
            // when an assertion fails.
            var name = @"Software\TorroViaTest" + Guid.NewGuid().ToString("N");
            Registry.CurrentUser.CreateSubKey(name).Dispose();
            try
            {
                Assert.NotNull(RegistryViewHelper.Get32BitOr64BitRegistryKey(name, RegistryHive.CurrentUser));
                // The first entry names a key that does not exist, so the test expects the lookup
                // to move on and return the second one.
                Assert.NotNull(RegistryViewHelper.Get32BitOr64BitRegistryKey(new Dictionary<string, RegistryHive> { { name + "x", RegistryHive.CurrentUser }, { name, RegistryHive.CurrentUser } }));
                Assert.NotNull(RegistryViewHelper.GetKeyFrom32BitRegistry(new List<KeyValuePair<string, RegistryHive>> { new KeyValuePair<string, RegistryHive>(name, RegistryHive.CurrentUser) }));
                Assert.Null(RegistryViewHelper.Get32BitOr64BitRegistryKey(name + "x", RegistryHive.CurrentUser));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(name);
            }
        }

        [Fact]
        public void LegacyEdgeIsNotFoundOutsideItsWindows()
        {
            var log = new TestLog();
            Assert.False(ExternalBrowserHelper.IsOldMicrosoftEdgeInstalled(log, true));
            // Besides the false result, the exact log message is expected.
            Assert.Contains("No MS Edge Legacy installation found. #1", log.Lines);
        }
    }
}
