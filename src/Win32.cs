/*
 * Declares the user32 entry points the program calls directly, with RECT laid out as GetWindowRect
 * fills it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RunMemtest
{
    /// <summary>
    /// user32 calls that drive the testers' and CPU-Z's windows and blur the main window.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// The sequential layout keeps the four edges in the order user32 writes them. Width is
        /// Right - Left and height is Bottom - Top, as CMemtestBase.Size computes them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// This overload serves messages such as WM_SETTEXT, whose lParam is text; CharSet.Auto
        /// marshals it as a wide string.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, string lParam);

        /// <summary>
        /// Queues the message and returns at once, where SendMessage waits for the window to handle
        /// it. CMemtestBase.Run posts its start click this way.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Copies at most nMaxCount characters, counting the ending null, into lpString and returns
        /// the number copied.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// The data goes by reference so user32 reads the struct whose Data points at an
        /// AccentPolicy and whose SizeOfData gives that policy's size.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);
    }
}
