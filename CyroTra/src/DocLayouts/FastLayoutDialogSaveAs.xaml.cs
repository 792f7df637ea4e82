/*
 * Modal dialog that proposes a new id, name and description for a saved copy of a template. Call
 * SetTemplateSaveAsInfo before showing it to prefill these. After ShowDialog returns true,
 * GetTemplateSaveAsInfo reads the id back with whatever name and description the user left in the
 * boxes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CyroTra.DocLayouts
{
	/// <summary>
	/// FastLayoutDialogSaveAs.xaml 的交互逻辑
	/// </summary>
	public partial class FastLayoutDialogSaveAs : Window
    {
		[DllImport("user32.dll")]
		private static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// Captured once at construction, so every suffix shares one stamp however often
        /// SetTemplateSaveAsInfo runs.
        /// </summary>
        DateTime _Now = DateTime.Now;
        /// <summary>
        /// Only SetTemplateSaveAsInfo assigns this; it stays empty otherwise.
        /// </summary>
        string _TemplateId = string.Empty;

        public FastLayoutDialogSaveAs(AppBaseCtx appCtx, IntPtr parentHandle)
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

		private void Button_Click_Cancel(object sender, RoutedEventArgs e)
		{
			base.DialogResult = new bool?(false);
			base.Close();
		}

        /// <summary>
        /// All three arguments must be non-null, since each is dereferenced.
        /// </summary>
        public void SetTemplateSaveAsInfo(string templateId, string templateName, string templateDescription)
        {
            // 17 digits, from the year down to milliseconds.
            var now = _Now.ToString("yyyyMMddHHmmssfff");
            // Prefixes are tested in order. For example, "template_generic_x" becomes
            // "template_generic_custom_" plus the stamp, and an unmatched "abc" becomes "abc_"
            // plus the stamp.
            if (templateId.StartsWith("template_generic"))
            {
                _TemplateId = "template_generic_custom_" + now;
            }
            else if (templateId.StartsWith("template_official"))
            {
                _TemplateId = "template_official_custom_" + now;
            }
            else if (templateId.StartsWith("template_redhead"))
            {
                _TemplateId = "template_redhead_custom_" + now;
            }
            else
            {
                _TemplateId = templateId + "_" + now;
            }

            // Only the text after the last underscore is replaced: "a_b_c" gives "a_b_" plus the
            // stamp, and a name with no underscore keeps all its text. The this. qualifier reaches
            // the text box hidden by the parameter.
            var index = templateName.LastIndexOf("_");
            if(index >= 0)
            {
                string name = templateName.Substring(0, index);
                this.templateName.Text = name + "_" + now;
            }
            else
            {
                this.templateName.Text = templateName + "_" + now;
            }

            index = templateDescription.LastIndexOf("_");
            if (index >= 0)
            {
                string name = templateDescription.Substring(0, index);
                this.templateDescription.Text = name + "_" + now;
            }
            else
            {
                this.templateDescription.Text = templateDescription + "_" + now;
            }
        }

        /// <summary>
        /// Name and description are read from the text boxes at call time, so the user's edits are
        /// returned.
        /// </summary>
        public (string tempId, string tempName, string tempDesc) GetTemplateSaveAsInfo()
        {
            var tempId = _TemplateId;
            var tempName = templateName.Text;
            var tempDesc = templateDescription.Text;

            return (tempId, tempName, tempDesc);
        }
	}
}
