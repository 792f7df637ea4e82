/*
 * A window that hosts a given UserControl as its content. When a native parent handle passes
 * IsWindow, that handle becomes the window's owner. Owner setup is skipped for a zero handle, for
 * a failed IsWindow check, or on any exception, which is only written to the console.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CyroTra.Controls
{
    /// <summary>
    /// CustomDialogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDialogWindow : Window
    {
        public CustomDialogWindow(UserControl userControl, IntPtr parentHandle)
        {
            this.InitializeComponent();
            this.Content = userControl;
            if (parentHandle == IntPtr.Zero)
            {
                //如果父窗口句柄为空，则不设置父窗口
                return;
            }
            try
            {
                if (!IsWindow(parentHandle))
                {
                    //如果无效句柄，则不设置父窗口
                    return;
                }
                WindowInteropHelper wintopHelper = new WindowInteropHelper(this);
                // Setting Owner through WindowInteropHelper ties this WPF window to a native
                // window handle rather than to a WPF Window object.
                wintopHelper.Owner = parentHandle;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// Stays null unless something assigns it before the window closes.
        /// </summary>
        public object DialogResultValue { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DialogResultValue == null)
            {
                this.DialogResultValue = null;
            }
        }
    }
}
