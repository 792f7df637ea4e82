/*
 * Welcome panel that shows up to three example prompts. Init must run first: it stores the
 * context, logger and OEM manager, applies the app language and formats the welcome title.
 * LoadExamplesButtons rebuilds one shared ObservableCollection bound to ExamplePanelControlBox.
 * Clicking an example raises ButtonClicked with that example's tip, text and auto-send flag, and a
 * separate button opens a fixed web page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyroTra.oem;
using CyroTra.Properties;
using Serilog;

namespace CyroTra.Controls
{
    /// <summary>
    /// Examples.xaml 的交互逻辑
    /// </summary>
    public partial class Examples : UserControl
    {
        /// <summary>
        /// Dependency property so that XAML can bind the example tip title. It defaults to an empty
        /// string.
        /// </summary>
        public static readonly DependencyProperty ExampleTipTitleProperty = DependencyProperty.Register(nameof(ExampleTipTitle), typeof(string), typeof(Examples), new PropertyMetadata(""));
        public string ExampleTipTitle
        {
            get { return (string)GetValue(ExampleTipTitleProperty); }
            set { SetValue(ExampleTipTitleProperty, value); }
        }

        private AppBaseCtx _AppCtx { get; set; }
        public event EventHandler<ExampleButtonClickEventArgs> ButtonClicked;
        private void OnExampleButtonClicked(ExampleButtonClickEventArgs args)
        {
            ButtonClicked?.Invoke(this, args);
        }
        private ILogger _AppLogger;
        private IniOperations _IniOp;
        private OEMConfigManager _OEMMgr { get; set; }
        /// <summary>
        /// A single collection instance is reused across loads. Once bound, it refreshes through
        /// Clear and Add without ItemsSource being reassigned.
        /// </summary>
        private ObservableCollection<ExampleButtonViewModel> _ExamplesListCollection = new ObservableCollection<ExampleButtonViewModel>();

        public Examples()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Must be called before examples are loaded, because the error path of LoadExamplesButtons
        /// logs through the logger set here.
        /// </summary>
        public void Init(AppBaseCtx ctx, OEMConfigManager oEMConfigManager)
        {
            this._AppCtx = ctx;
            _AppLogger = ctx.AppLogger;
            _IniOp = ctx.IniOp;
            _OEMMgr = oEMConfigManager;
            string curLang = _AppCtx.AppLanguage;
            WPFCommon.ReloadLang(this, curLang);

            // Sets both cultures on the calling thread. Later resource lookups on that thread,
            // such as WelcomeTitleFormat below, then resolve in the app language.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(curLang);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(curLang);
            if (_OEMMgr != null)
            {
                string appTitleStr = _OEMMgr.GetAppTitle();
                if (!string.IsNullOrEmpty(appTitleStr))
                {
                    // The title is replaced only when the OEM manager exists and returns a
                    // non-empty app title. Otherwise the XAML default stays.
                    WelcomeTitle.Text = string.Format(Properties.Resources.WelcomeTitleFormat, appTitleStr);
                }
            }
        }

        public async Task LoadExamplesButtonsAsync(List<ExampleDefine> examples)
        {
            // A null or empty list returns without touching the existing buttons.
            // LoadExamplesButtons, by contrast, clears them first.
            if (!(examples?.Count > 0))
            {
                return;
            }
            // Task.Delay(0) is already complete, so the method continues synchronously.
            // Dispatcher.Invoke then runs the load on the UI thread and blocks until it finishes.
            await Task.Delay(0);
            this.Dispatcher.Invoke(() =>
            {
                LoadExamplesButtons(examples);
            });
        }

        public void LoadExamplesButtons(List<ExampleDefine> examples)
        {
            try
            {
                _ExamplesListCollection.Clear();
                if (examples == null)
                {
                    return;
                }
                // Only the first three entries are taken, and entries with empty ChatText are
                // skipped afterwards. For example, five examples whose second entry is empty give
                // two buttons, not three.
                int showCount = Math.Min(examples.Count, 3);
                foreach (var example in examples.Take(showCount))
                {
                    if (!string.IsNullOrEmpty(example.ChatText))
                    {
                        // Turns each literal backslash followed by n in the example text into a
                        // real newline.
                        var chatText = example.ChatText.Replace("\\n", "\n");
                        ExampleButtonViewModel buttonViewModel = new ExampleButtonViewModel()
                        {
                            Title = example.Title,
                            Description = example.Description,
                            SystemTip = example.SystemTip,
                            ChatText = chatText,
                            AutoSendChat = example.AutoSendChat
                        };
                        // FUNCTION_NOT_FOUND is not copied, so the view model's FunctionId keeps
                        // its default value.
                        if (example.FunctionId != FUNCTION_ID.FUNCTION_NOT_FOUND)
                        {
                            buttonViewModel.FunctionId = example.FunctionId;
                        }
                        _ExamplesListCollection.Add(buttonViewModel);
                    }
                }

                // ItemsSource is assigned only when at least one button was built.
                if (_ExamplesListCollection?.Count > 0)
                {
                    ExamplePanelControlBox.ItemsSource = this._ExamplesListCollection;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "load examples failed.");
            }
        }

        private void ExamplePanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            if (border == null)
            {
                return;
            }
            ExampleButtonViewModel example = border.DataContext as ExampleButtonViewModel;
            if (example == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(example.ChatText))
            {
                return;
            }
            // An example with empty ChatText never raises ButtonClicked. The event args carry
            // copies of the three values, not the view model itself.
            OnExampleButtonClicked(new ExampleButtonClickEventArgs() { SystemTip = example.SystemTip, ChatText = example.ChatText, AutoSendChat = example.AutoSendChat});
        }

        private void ViewWebExampleMore_Click(object sender, RoutedEventArgs e)
        {
            // Hands a fixed web address to Process.Start.
            Process.Start("https://www.vendor.example/static/introductions/product/introduction.html");
        }
    }
}
