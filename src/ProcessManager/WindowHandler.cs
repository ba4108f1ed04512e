/*
 * Finds the main window handle of a named process and sends that window the Windows system
 * messages to maximize or close it, using ProcessChecker's SendMessage and message constants.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace TorroVia.Core.ProcessManager
{
    public class WindowHandler
    {
        private const int SC_MAXIMIZE = 0xF030;

        /// <summary>
        /// The main window of the first process with that name, 0 when no window can be had.
        /// </summary>
        public int GetWnd(string processName)
        {
            try
            {
                // Processes without a main window give handle 0 and are skipped. If none has a
                // window, the result is 0.
                return Process.GetProcessesByName(processName).Select(p => p.MainWindowHandle.ToInt32()).FirstOrDefault(h => h != 0);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void Maximize(int wnd)
        {
            ProcessChecker.SendMessage(new IntPtr(wnd), ProcessChecker.WM_SYSCOMMAND, new IntPtr(SC_MAXIMIZE), IntPtr.Zero);
        }

        public void Close(int wnd)
        {
            ProcessChecker.SendMessage(new IntPtr(wnd), ProcessChecker.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
