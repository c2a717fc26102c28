/*
 * Window that can hide its title-bar icon and disable its close button through Win32 calls on its
 * window handle. The constructor only records the two choices. They take effect in
 * OnSourceInitialized, once the handle exists: it applies the icon style there and hooks the
 * window's messages. While closing is disabled, the hook grays the system menu's Close item again
 * whenever the window is shown, and it swallows WM_CLOSE. EnableCloseButton and DisableCloseButton
 * change the flag and the menu item at run time. Both do nothing when the window has no HwndSource
 * or no system menu.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Symelor.Shared.Wpf.SpecialWindows
{
    public class ConfigurableWindow : Window
    {
        #region Constructors

        /// <summary>
        /// Default: icon shown, close button enabled.
        /// </summary>
        public ConfigurableWindow()
            : this(false, true)
        {
        }

        public ConfigurableWindow(bool hideIcon, bool enableCloseButton)
        {
            IsCloseButtonEnabled = enableCloseButton;
            IsIconHidden = hideIcon;
        }

        #endregion // Constructors

        #region Public Methods

        public void HideIcon()
        {
            // The handle is zero until the window's source is created, which is why
            // OnSourceInitialized calls this.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            // Change the extended window style to not show a window icon
            int extendedStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
            // OR keeps the existing extended styles and only adds WS_EX_DLGMODALFRAME.
            SetWindowLong(hWnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);

            // Update the window's non-client area to reflect the changes
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE |
                SWP_NOZORDER | SWP_FRAMECHANGED);
        }

        public void EnableCloseButton()
        {
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource == null)
                return;
            // Passing false returns the system menu in use instead of resetting it to the default
            // copy.
            IntPtr hMenu = GetSystemMenu(hwndSource.Handle, false);
            if (IntPtr.Zero != hMenu)
            {
                EnableMenuItem(hMenu, SC_CLOSE, MF_BYCOMMAND | MF_ENABLED);
                IsCloseButtonEnabled = true;
            }
        }

        public void DisableCloseButton()
        {
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource == null)
                return;
            IntPtr hMenu = GetSystemMenu(hwndSource.Handle, false);
            if (IntPtr.Zero != hMenu)
            {
                IsCloseButtonEnabled = false;
                // MF_GRAYED dims and disables the Close item, and the title-bar close button
                // follows that item's state.
                EnableMenuItem(hMenu, SC_CLOSE, MF_BYCOMMAND | MF_GRAYED);
            }
        }

        #endregion // Public Methods

        #region Protected Methods

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The icon is hidden before the hook is added, and only when it was requested in the
            // constructor.
            if (IsIconHidden)
                HideIcon();

            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;

            if (hWndSource == null)
                return;

            hWndSource.AddHook(this.HwndSourceHook);
        }

        #endregion // Protected Methods

        #region Private Methods

        IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Reapplies the gray state on each WM_SHOWWINDOW while closing is disabled, so it
            // holds after the window is shown.
            if (msg == WM_SHOWWINDOW && IsCloseButtonEnabled == false)
            {
                DisableCloseButton();
            }
            else if (msg == WM_CLOSE)
            {
                if (IsCloseButtonEnabled == false)
                {
                    // Marking the message handled keeps it from WPF's own processing, so the
                    // window stays open while closing is disabled.
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        #endregion // Private Methods

        #region Private Members

        /// <summary>
        /// The hook reads this on every message, so it alone decides whether WM_CLOSE is swallowed.
        /// </summary>
        private bool IsCloseButtonEnabled { get; set; }

        private bool IsIconHidden { get; set; }

        const UInt32 MF_BYCOMMAND = 0x00000000;
        const UInt32 MF_GRAYED = 0x00000001;
        const UInt32 MF_ENABLED = 0x00000000;
        const UInt32 SC_CLOSE = 0xF060;
        const int WM_SHOWWINDOW = 0x00000018;
        const int WM_CLOSE = 0x0010;
        const int WS_EX_DLGMODALFRAME = 0x0001;
        const int GWL_EXSTYLE = -20;
        const int SWP_NOSIZE = 0x0001;
        const int SWP_NOMOVE = 0x0002;
        const int SWP_NOZORDER = 0x0004;
        const int SWP_FRAMECHANGED = 0x0020;

        #endregion // Private Members

        #region Native

        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hwnd, Int32 index);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, Int32 index, Int32 newStyle);

        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter,
            Int32 x, Int32 y, Int32 width, Int32 height, uint flags);

        #endregion // Native
    }
}
