/*
 * Finds, closes and kills local processes by exact process name. IsActive scans the full process
 * list. ExitAndKillProcess asks each window to close, polls IsActive for up to five seconds, then
 * kills whatever is still running. KillProcess kills matches at once, and ExitProcess goes through
 * a window handler before closing and killing. No state is shared, each method takes a fresh
 * process snapshot, and most failures are only written to the debug log.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.ProcessManager
{
    public static class ProcessChecker
    {
        public const int WM_SYSCOMMAND = 0x0112;
        internal const int WM_CLOSE = 0x0010;
        private const int WM_QUIT = 0x0012;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string className, string windowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Uses String.Equals, which is ordinal and case-sensitive; ProcessName carries no ".exe"
        /// suffix. One running process with that name is enough for true.
        /// </summary>
        public static bool IsActive(string processName)
        {
            return Process.GetProcesses().Any(process => process.ProcessName.Equals(processName));
        }

        public static void ExitAndKillProcess(string processName, ICytaLin log)
        {
            var processes = Process.GetProcessesByName(processName);
            try
            {
                foreach (var process in processes)
                {
                    try
                    {
                        // A fresh Process object is fetched by id. If the process has already
                        // exited, GetProcessById throws ArgumentException, which the general
                        // handler below logs before the loop moves on.
                        var p = Process.GetProcessById(process.Id);

                        // Only processes with a main window are asked to close; windowless
                        // processes of the same name are left for the kill step.
                        if (p.MainWindowHandle != IntPtr.Zero)
                        {
                            p.CloseMainWindow();
                        }
                    }
                    catch (NullReferenceException)
                    {
                        log?.Debug("No process with the process name '" + processName + "' found.");
                    }
                    catch (Exception exception)
                    {
                        log?.Debug(exception);
                    }

                }
            }catch (Exception exception)
            {
                log?.Debug(exception);
            }
            
            //Wait until process has shutted down
            var millis = 0;
            // The counter grows by 250 before each sleep, so the loop gives up after the twentieth
            // pass, about 5000 ms. It ends earlier once no process with the name remains.
            while (IsActive(processName))
            {
                millis += 250;
                System.Threading.Thread.Sleep(250);
                log?.Debug("Waiting for process '" + processName + "' to close");
                if (millis < 5000) continue;
                log?.Debug("Stop waiting for process '" + processName + "' to close and continue.");
                break;
            }
            //After a timeout of 5 seconds, also kill the Process all processes:
            processes = Process.GetProcessesByName(processName);
            try
            {
                // The list is fetched again after waiting, so only processes still running at that
                // moment are killed.
                foreach (var process in processes)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (NullReferenceException)
                    {
                        log?.Debug("No process with the process name '" + processName + "' found.");
                    }
                    catch (Exception exception)
                    {
                        log?.Debug(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                log?.Debug(exception);
            }
        }

        public static void KillProcess(string processName, ICytaLin log)
        {
            // Always makes ten passes, each enumerating every process and killing exact name
            // matches. A pass whose enumeration throws is retried by the next pass, and only a
            // failure in the tenth pass is rethrown. Errors while killing one process are logged
            // and do not fail the pass.
            for (var i = 1; i <= 10; i++)
                try
                {
                    foreach (var process in Process.GetProcesses())
                        try
                        {
                            if (!process.ProcessName.Equals(processName))
                                continue;
                            process.Kill();
                        }
                        catch (Exception exception)
                        {
                            log?.Debug(exception);
                        }
                }
                catch (Exception)
                {
                    if (i < 10)
                        continue;
                    throw; //Rethrow the exception
                }
        }

        public static void ExitProcess(string processName, ICytaLin log)
        {
            // Each match blocks the caller for at least one second of pauses, or 1.5 s when the
            // window handler found a window.
            foreach (var process in Process.GetProcesses())
                try
                {
                    if (!process.ProcessName.Equals(processName))
                        continue;
                    var windowHandler = new WindowHandler();
                    var mWnd = windowHandler.GetWnd(process.ProcessName);
                    //If mWnd = 0 then the Wnd could not be loaded! 
                    if (mWnd != 0)
                    {
                        //Bring the Window to focus:
                        windowHandler.Maximize(mWnd);
                        System.Threading.Thread.Sleep(500);
                        windowHandler.Close(mWnd);
                    }

                    try
                    {
                        process.CloseMainWindow();
                        System.Threading.Thread.Sleep(1000);
                        if (!process.HasExited)
                            process.Kill();
                    }
                    catch
                    {
                        log?.Debug("Cannot kill Process '" + processName + "'.");
                    }
                }
                catch (Exception exception) //<---Sometimes exceptions are thrown for security reasons etc.
                {
                    log?.Debug(exception);
                }
        }
    }
}
