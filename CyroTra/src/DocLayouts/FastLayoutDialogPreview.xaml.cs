/*
 * Code-behind for a modal OK/Cancel window that can be owned by a native window handle. Each
 * button sets DialogResult and closes, so the caller reads the choice from ShowDialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CyroTra.DocLayouts
{
	/// <summary>
	/// FastLayoutDialogPreview.xaml 的交互逻辑
	/// </summary>
	public partial class FastLayoutDialogPreview : Window
    {
		[DllImport("user32.dll")]
		private static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// A stale or zero parentHandle leaves the window without an owner instead of failing.
        /// Attach errors go to the console.
        /// </summary>
        public FastLayoutDialogPreview(AppBaseCtx appCtx, IntPtr parentHandle)
		{
			this.InitializeComponent();
			if (parentHandle != IntPtr.Zero)
			{
				try
				{
					if (!IsWindow(parentHandle))
					{
						return;
					}
					WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
					windowInteropHelper.Owner = parentHandle;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
		}

        public object DialogResultValue { get; set; } = null;
        protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (DialogResultValue == null)
			{
				DialogResultValue = null;
			}
		}

		/// <summary>
		/// Assigning DialogResult requires the window to have been opened with ShowDialog.
		/// </summary>
		private void Button_Click_OK(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(true);
			base.Close();
		}

		private void Button_Click_Cancel(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
			base.Close();
		}
	}
}
