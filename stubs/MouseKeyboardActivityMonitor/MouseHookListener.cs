// Stands in for MouseKeyboardActivityMonitor.MouseHookListener: a low-level mouse hook (WH_MOUSE_LL).
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MouseKeyboardActivityMonitor.WinApi;

namespace MouseKeyboardActivityMonitor
{
    /// <summary>
    /// Raises MouseMove and MouseUp with screen coordinates while Enabled, wherever the mouse is.
    /// </summary>
    public class MouseHookListener
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONUP = 0x202, WM_RBUTTONUP = 0x205, WM_MBUTTONUP = 0x208;

        private readonly Hooker _hooker;
        // Held in a field so the garbage collector does not free the delegate Windows calls.
        private readonly HookProc _proc;
        private IntPtr _handle = IntPtr.Zero;

        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseUp;

        public MouseHookListener(Hooker hooker)
        {
            _hooker = hooker;
            _proc = HookCallback;
        }

        public bool Enabled
        {
            get { return _handle != IntPtr.Zero; }
            set
            {
                if (value && _handle == IntPtr.Zero)
                {
                    _handle = _hooker.Subscribe(WH_MOUSE_LL, _proc);
                }
                else if (!value && _handle != IntPtr.Zero)
                {
                    Hooker.Unsubscribe(_handle);
                    _handle = IntPtr.Zero;
                }
            }
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                // MSLLHOOKSTRUCT starts with the cursor position in screen coordinates.
                int x = Marshal.ReadInt32(lParam, 0), y = Marshal.ReadInt32(lParam, 4);
                switch ((int)wParam)
                {
                    case WM_MOUSEMOVE:
                        Raise(MouseMove, MouseButtons.None, x, y);
                        break;
                    case WM_LBUTTONUP:
                        Raise(MouseUp, MouseButtons.Left, x, y);
                        break;
                    case WM_RBUTTONUP:
                        Raise(MouseUp, MouseButtons.Right, x, y);
                        break;
                    case WM_MBUTTONUP:
                        Raise(MouseUp, MouseButtons.Middle, x, y);
                        break;
                }
            }
            return Hooker.CallNextHookEx(_handle, nCode, wParam, lParam);
        }

        private void Raise(MouseEventHandler handler, MouseButtons button, int x, int y)
        {
            if (handler != null)
            {
                handler(this, new MouseEventArgs(button, 0, x, y, 0));
            }
        }
    }
}
