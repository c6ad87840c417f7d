// Stands in for MouseKeyboardActivityMonitor.WinApi (Hooker, GlobalHooker): installs Windows hooks.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MouseKeyboardActivityMonitor.WinApi
{
    public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

    public abstract class Hooker
    {
        internal abstract IntPtr Subscribe(int hookId, HookProc proc);

        internal static void Unsubscribe(IntPtr handle)
        {
            UnhookWindowsHookEx(handle);
        }

        [DllImport("user32.dll", SetLastError = true)]
        protected static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("kernel32.dll")]
        protected static extern IntPtr GetModuleHandle(string name);
    }

    /// <summary>
    /// Hooks for the whole desktop session, not only for this application's threads.
    /// </summary>
    public class GlobalHooker : Hooker
    {
        internal override IntPtr Subscribe(int hookId, HookProc proc)
        {
            using (var module = Process.GetCurrentProcess().MainModule)
            {
                return SetWindowsHookEx(hookId, proc, GetModuleHandle(module.ModuleName), 0);
            }
        }
    }
}
