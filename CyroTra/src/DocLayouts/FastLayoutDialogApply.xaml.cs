/*
 * Code-behind for a modal OK/Cancel window. The constructor attaches it to a native owner window.
 * The button handlers end it through DialogResult, which ShowDialog then returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CyroTra.DocLayouts
{
	/// <summary>
	/// FastLayoutDialogApply.xaml 的交互逻辑
	/// </summary>
	public partial class FastLayoutDialogApply : Window
    {
		[DllImport("user32.dll")]
		private static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// The owner is set only when parentHandle is non-zero and IsWindow confirms it is a live
        /// window; otherwise the window opens unowned. Any exception while attaching is printed to
        /// the console and construction still completes.
        /// </summary>
        public FastLayoutDialogApply(AppBaseCtx appCtx, IntPtr parentHandle)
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
		/// Question, Exclamation, Hand and Asterisk are the only mapped values, and Warning, Error
		/// and Information are aliases of these, so None leaves xIconGrid as it was. The icon goes
		/// through a GDI bitmap to become a WPF BitmapSource.
		/// </summary>
		private void InitDialogIcon(MessageBoxImage image)
		{
			System.Drawing.Icon icon = null;
			switch (image)
			{
			case MessageBoxImage.Question:
				icon = System.Drawing.SystemIcons.Question;
				break;
			case MessageBoxImage.Exclamation:
				icon = System.Drawing.SystemIcons.Warning;
				break;
			case MessageBoxImage.Hand:
				icon = System.Drawing.SystemIcons.Error;
				break;
			case MessageBoxImage.Asterisk:
				icon = System.Drawing.SystemIcons.Information;
				break;
			}
			if (icon != null)
			{
				System.Windows.Media.Imaging.BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(icon.ToBitmap().GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
				xIcon.Source = source;
				xIconGrid.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// DialogResult can only be assigned on a window opened with ShowDialog; true becomes its
		/// return value.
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
