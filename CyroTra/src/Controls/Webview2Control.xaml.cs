/*
 * Hosts a WebView2 browser that shows the HTML given through HtmlContent and can export the page
 * to PDF. On Loaded it creates an environment with its own user-data folder, initializes the core,
 * applies settings, sets _isInitialized and raises InitializedCompleted. Content changes take
 * effect only while that flag is true. Script requests ending in chart.js are answered from an
 * embedded resource. UnloadWebview2 disposes the browser and clears the flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Shapes;
using Microsoft.Web.WebView2.Core;
using System.Windows.Threading;
using Serilog.Core;
using MdXaml;
using Microsoft.Win32;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using ListViewItem = System.Windows.Controls.ListViewItem;
using UserControl = System.Windows.Controls.UserControl;
using static System.Net.Mime.MediaTypeNames;
using Serilog.Debugging;
using static System.Collections.Specialized.BitVector32;
using MessageBox = System.Windows.MessageBox;
using CyroTra.Properties;
using Application = System.Windows.Application;

namespace CyroTra.Controls
{
    /// <summary>
    /// Webview2Control.xaml 的交互逻辑
    /// </summary>
    public partial class Webview2Control : UserControl
    {
        /// <summary>
        /// Each change runs HandleHtmlContentChangeAsync from the property callback, and bindings
        /// are two-way unless set otherwise.
        /// </summary>
        public static readonly DependencyProperty HtmlContentProperty =
        DependencyProperty.Register(
            nameof(HtmlContent),
            typeof(string),
            typeof(Webview2Control),
            new FrameworkPropertyMetadata(
                defaultValue: null,
                flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                async (d, e) => await ((Webview2Control)d).HandleHtmlContentChangeAsync((string)e.NewValue)
            )
        );



        /// <summary>
        /// True only from the end of initialization until UnloadWebview2, and it gates every
        /// content change.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Raised on the dispatcher right after _isInitialized becomes true, so a handler that sets
        /// HtmlContent gets its value shown.
        /// </summary>
        public event EventHandler InitializedCompleted;

        public Webview2Control()
        {
            this.InitializeComponent();

            this.Loaded += async (s, e) =>
            {
                await InitializeWebView2Async();
            };
        }

        public string HtmlContent
        {
            get => (string)GetValue(HtmlContentProperty);
            set => SetValue(HtmlContentProperty, value);
        }

        /// <summary>
        /// If the browser is not ready, the new HTML is dropped rather than queued. Timeout,
        /// disposal and other exceptions are caught and discarded here.
        /// </summary>
        private async Task HandleHtmlContentChangeAsync(string html)
        {
            try
            {
                await Dispatcher.InvokeAsync(async () =>
                {
                    if (!_isInitialized || MywebView?.CoreWebView2 == null)
                        return;

                    // document.open() clears the current document before NavigateToString loads
                    // the new markup.
                    await MywebView.CoreWebView2.ExecuteScriptAsync("document.open();");
                    MywebView.CoreWebView2.NavigateToString(html);
                });
            }
            catch (TimeoutException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Settings need CoreWebView2 to exist, and the flag and event must follow both. On a
        /// missing runtime or any other failure, a message goes to debug output and _isInitialized
        /// stays false.
        /// </summary>
        private async Task InitializeWebView2Async()
        {
            try
            {
                var env = await CreateWebView2Environment();

                await Dispatcher.InvokeAsync(async () =>
                {
                    await MywebView.EnsureCoreWebView2Async(env);
                    ConfigureWebViewSettings();

                    _isInitialized = true;

                    InitializedCompleted?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (WebView2RuntimeNotFoundException)
            {
                Debug.WriteLine(Localization.Get("HTML_View_Update_Tip"));
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The folder sits under local application data, and CreateDirectory does nothing if it
        /// already exists. A null browser folder selects the installed runtime, and the extra
        /// argument turns off the HDR feature.
        /// </summary>
        private async Task<CoreWebView2Environment> CreateWebView2Environment()
        {
            var localAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            var userDataFolder = System.IO.Path.Combine(localAppDataPath, "OfficeAI", "WebView2Data");

            Directory.CreateDirectory(userDataFolder);

            return await CoreWebView2Environment.CreateAsync(
                null,
                userDataFolder,
                new CoreWebView2EnvironmentOptions(
                    "--disable-features=msWebView2EnableHDR",
                    null,
                    null,
                    false)
                );
        }

        private void ConfigureWebViewSettings()
        {
            if (MywebView?.CoreWebView2?.Settings == null)
                return;

            // 禁用默认右键菜单
            MywebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            // 禁用缩放
            MywebView.CoreWebView2.Settings.IsZoomControlEnabled = false;
            // 启用快捷键
            MywebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = true;

        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void UnloadWebview2()
        {
            // Runs synchronously on the dispatcher so that disposal happens on the UI thread.
            if(_isInitialized)
            {
                if (MywebView is null) return;
                this.Dispatcher.Invoke(() =>
                {
                    if (MywebView?.CoreWebView2 != null)
                    {
                        MywebView.CoreWebView2.Stop();
                    }
                    MywebView.Dispose();
                    // Clearing the reference and the flag makes later content changes and PDF
                    // export return early.
                    MywebView = null;

                    _isInitialized = false;
                });
            }
        }

        private void MywebView_CoreWebView2InitializationCompleted(
            object sender,
            CoreWebView2InitializationCompletedEventArgs e)
        {
            if (MywebView?.CoreWebView2 == null) return;

            // 添加过滤器，仅拦截 JavaScript 文件
            MywebView.CoreWebView2.AddWebResourceRequestedFilter("*.js", CoreWebView2WebResourceContext.Script);

            // 处理资源请求
            MywebView.CoreWebView2.WebResourceRequested += (s, args) =>
            {
                // Responses are set only for URIs ending in chart.js. Other script requests get no
                // response here, so they load normally.
                if (args != null)
                {
                    var eventArgs = args;
                    // 检查是否为 chart.js 请求
                    if (eventArgs.Request.Uri.EndsWith("chart.js"))
                    {
                        // Each request gets a fresh stream over the UTF-8 bytes of the embedded
                        // text, returned with status 200 and a JavaScript content type.
                        var chartJs = Properties.Resources.ChartJS;
                        var stream = new MemoryStream(Encoding.UTF8.GetBytes(chartJs));
                        var response = MywebView.CoreWebView2.Environment.CreateWebResourceResponse(
                                   stream,
                                   200,
                                   "OK",
                                   "Content-Type: application/javascript");
                        args.Response = response;
                    }
                }
            };
        }

        /// <summary>
        /// 放大
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The suggested name is export_web_ followed by the two-digit year, month and day. Export
        /// starts only on OK.
        /// </summary>
        private void SaveAsPDFButton_Click(object sender, RoutedEventArgs e)
        {

            // 增加异常处理
            try
            {
                if (MywebView?.CoreWebView2 == null) return;

                // 生成文件名
                string fileName = $"export_web_{DateTime.Now.ToString("yyMMdd")}.pdf";
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "PDF Files|*.pdf",
                    FileName = fileName,
                };

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SaveAsPDFAsync(saveFileDialog.FileName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Because this is async void, the click handler does not wait for the file. An empty path
        /// returns early, and failures are ignored.
        /// </summary>
        private async void SaveAsPDFAsync(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return;

            try
            {
                var printSettings = MywebView.CoreWebView2.Environment.CreatePrintSettings();
                printSettings.ShouldPrintBackgrounds = true;
                printSettings.Orientation = CoreWebView2PrintOrientation.Portrait;
                printSettings.PageWidth = 8.5 * 96;
                printSettings.PageHeight = 11 * 96;

                await MywebView.CoreWebView2.PrintToPdfAsync(filename, null);
            }
            catch (Exception)
            {
            }
        }

    }
}
