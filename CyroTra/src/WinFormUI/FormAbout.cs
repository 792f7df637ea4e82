/*
 * Shows the add-in version and host from the shared context in an about box. The constructor
 * stores the context, logger and language before the designer builds the controls. The Load
 * handler then sets the title, button and label texts. A failure is logged and not thrown, and the
 * OK button closes the box.
 */
using Serilog;
using System;
using System.Windows.Forms;

namespace CyroTra.WinFormUI
{
    /// <summary>
    /// About box: the add-in version and the host it runs in. The texts are Chinese for a "zh"
    /// language and English otherwise.
    /// </summary>
    public partial class FormAbout : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private ILogger _AppLogger;
        private string _Language;

        public FormAbout(AppBaseCtx appCtx, ILogger logger, string language)
        {
            this._AppCtx = appCtx;
            this._AppLogger = logger;
            this._Language = language;
            InitializeComponent();
        }

        private void FormAbout_Load(object sender, EventArgs e)
        {
            try
            {
                // A null language counts as not Chinese. The prefix test ignores case, so "zh-CN"
                // and "ZH" both match.
                bool isChinese = _Language != null && _Language.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
                this.Text = isChinese ? "关于" : "About";
                this.ConfirmBtn.Text = isChinese ? "确定" : "OK";
                this.VersionLbl.Text = (isChinese ? "版本：" : "Version: ") + _AppCtx.AddinVersion;
                this.HostLbl.Text = (isChinese ? "宿主：" : "Host: ") + $"{_AppCtx.HostInfo.HostName} {_AppCtx.HostInfo.HostVersion}";
            }
            catch (Exception ex)
            {
                // Texts assigned before the failing line keep their values; the rest stay as the
                // designer left them.
                _AppLogger.Error(ex, "init about failed.");
            }
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            // The designer also makes this the AcceptButton, so Enter closes the box the same way.
            this.Close();
        }
    }
}
