/*
 * 在 Windows 上禁用控制台窗口的关闭按钮，防止误关服务程序；其他系统上没有这样的窗口，不做任何事。
 */
using System;
using System.Runtime.InteropServices;

namespace TorsaLin
{
    public static class ControlWindowsStatus
    {
        /// <summary>
        /// SC_CLOSE is the system-menu Close command. MF_BYCOMMAND makes DeleteMenu treat uPosition
        /// as that command id rather than a menu position.
        /// </summary>
        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x0;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);

        /// <summary>
        /// The platform check keeps the kernel32/user32 calls off other systems. GetConsoleWindow
        /// gives zero when the process has no console window, and then nothing is changed.
        /// </summary>
        public static void NoUsingWindowsClose()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            IntPtr window = GetConsoleWindow();
            if (window != IntPtr.Zero)
                DeleteMenu(GetSystemMenu(window, false), SC_CLOSE, MF_BYCOMMAND);
        }
    }
}
