using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace RunMemtest
{
    /// <summary>
    /// One running memory tester, driven through its window: the MB box, the start button and the
    /// status text, such as "12.3% Coverage, 0 Errors".
    /// </summary>
    public class CMemtestBase
    {
        private const int WM_SETTEXT = 0x000C;
        private const int BM_CLICK = 0x00F5;
        private const int SW_SHOWMINNOACTIVE = 7;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;

        private static readonly Regex m_StatusRegex = new Regex(@"(\d+(?:[.,]\d+)?)\s*%\s*Coverage\D*(\d+)\s*Error", RegexOptions.IgnoreCase);

        private IntPtr m_hWnd = IntPtr.Zero;
        private IntPtr m_hMemory = IntPtr.Zero;
        private IntPtr m_hStart = IntPtr.Zero;
        private Point m_Pos;

        public CMemtestBase(ref Process m_pProcess)
        {
            memProcess = m_pProcess;
            ErrorsMsg = "";
        }

        public Process memProcess { get; private set; }

        /// <summary>
        /// MB to test.
        /// </summary>
        public int OpenMemory { get; set; }

        public bool RunInBackground { get; set; }

        /// <summary>
        /// Coverage in percent.
        /// </summary>
        public double Progress { get; private set; }

        public int Errors { get; private set; }

        /// <summary>
        /// The tester's status text once it reports an error, else "".
        /// </summary>
        public string ErrorsMsg { get; private set; }

        /// <summary>
        /// The size of the tester's window, once it waits for input.
        /// </summary>
        public Size Size
        {
            get
            {
                memProcess.WaitForInputIdle(5000);
                memProcess.Refresh();
                Win32.RECT rect;
                Win32.GetWindowRect(memProcess.MainWindowHandle, out rect);
                return new Size(rect.Right - rect.Left, rect.Bottom - rect.Top);
            }
        }

        /// <summary>
        /// Where the window goes; until RefreshhWnd finds the window the position is only kept.
        /// </summary>
        public Point Pos
        {
            get { return m_Pos; }
            set
            {
                m_Pos = value;
                if (m_hWnd != IntPtr.Zero)
                    Win32.SetWindowPos(m_hWnd, IntPtr.Zero, value.X, value.Y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
            }
        }

        /// <summary>
        /// Waits for the main window with its MB box and start button, then keeps a background
        /// tester minimized or puts the window at Pos.
        /// </summary>
        public void RefreshhWnd()
        {
            while ((m_hMemory == IntPtr.Zero || m_hStart == IntPtr.Zero) && !memProcess.HasExited)
            {
                Thread.Sleep(100);
                memProcess.Refresh();
                m_hWnd = memProcess.MainWindowHandle;
                if (m_hWnd == IntPtr.Zero)
                    continue;
                m_hMemory = Win32.FindWindowEx(m_hWnd, IntPtr.Zero, "Edit", null);
                m_hStart = Win32.FindWindowEx(m_hWnd, IntPtr.Zero, "Button", null);
            }

            if (RunInBackground)
                Win32.ShowWindow(m_hWnd, SW_SHOWMINNOACTIVE);
            else
                Pos = m_Pos;
        }

        /// <summary>
        /// Enters OpenMemory into the MB box and presses start; the press is posted, so a message
        /// box from the tester does not hold up the others.
        /// </summary>
        public void Run()
        {
            Win32.SendMessage(m_hMemory, WM_SETTEXT, 0, OpenMemory.ToString());
            Win32.PostMessage(m_hStart, BM_CLICK, 0, 0);
        }

        /// <summary>
        /// Reads the coverage and the error count from whichever child window shows them.
        /// </summary>
        public void RefreshInfo()
        {
            if (m_hWnd == IntPtr.Zero)
                return;

            StringBuilder builder = new StringBuilder(1024);
            IntPtr hChild = IntPtr.Zero;
            while ((hChild = Win32.FindWindowEx(m_hWnd, hChild, null, null)) != IntPtr.Zero)
            {
                Win32.GetWindowText(hChild, builder, builder.Capacity);
                Match match = m_StatusRegex.Match(builder.ToString());
                if (match.Success)
                {
                    Progress = double.Parse(match.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
                    Errors = int.Parse(match.Groups[2].Value);
                    ErrorsMsg = (Errors > 0) ? builder.ToString() : "";
                    return;
                }
            }
        }
    }
}
