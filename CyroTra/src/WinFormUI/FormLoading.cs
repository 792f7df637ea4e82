using System;
using System.Windows.Forms;

namespace CyroTra.WinFormUI
{
    /// <summary>
    /// A small window without title bar and with one line of text, shown while the add-in works on the UI
    /// thread. Hide keeps it for the next Show.
    /// </summary>
    public partial class FormLoading : Form
    {
        private AppBaseCtx _AppCtx { get; set; }

        public FormLoading(AppBaseCtx appCtx, string loadingText)
        {
            this._AppCtx = appCtx;
            InitializeComponent();
            SetLoadingText(loadingText);
        }

        public void SetLoadingText(string loadingText)
        {
            this.LoadingLbl.Text = loadingText;
        }

        /// <summary>
        /// The callers work on the UI thread right after Show, so the window is painted at once.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
                this.Refresh();
        }
    }
}
