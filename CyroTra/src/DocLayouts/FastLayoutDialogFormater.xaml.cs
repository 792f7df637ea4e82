/*
 * Code-behind for a modal OK/Cancel window tied to a native owner handle. Its buttons close it
 * through DialogResult, whose value ShowDialog returns to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CyroTra.DocLayouts
{
	/// <summary>
	/// FastLayoutDialogFormater.xaml 的交互逻辑
	/// </summary>
	public partial class FastLayoutDialogFormater : Window
    {
		[DllImport("user32.dll")]
		private static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// Ownership is skipped for a zero handle or one IsWindow rejects. Errors are only printed
        /// to the console.
        /// </summary>
        public FastLayoutDialogFormater(AppBaseCtx appCtx, IntPtr parentHandle)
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

		private void Button_Click_OK(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(true);
			base.Close();
		}

		/// <summary>
		/// Setting DialogResult to false makes ShowDialog return false, the same result the caller
		/// checks for a cancelled dialog.
		/// </summary>
		private void Button_Click_Cancel(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
			base.Close();
		}
	}
}
