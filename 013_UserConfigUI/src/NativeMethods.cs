/*
 * Declares user32 imports for posting a window message and registering a message name, and holds
 * the system-wide ID registered for WM_SHOWME.
 */
using System;
using System.Runtime.InteropServices;

namespace UserConfigUI
{
    internal class NativeMethods
    {
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");
        public const int HWND_BROADCAST = 0xffff;

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
    }
}
