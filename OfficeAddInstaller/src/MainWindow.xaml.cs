/*
 * Runs the view model's scan, repair and deep repair from the buttons, then opens the follow-up
 * dialog when the view model's ShowFollowUpDialog is set; the result button opens it directly.
 */
namespace OfficeAddInstaller
{
    using System.Windows;

    /// <summary>
    /// Scan-and-repair window; each button calls the view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _vm;

        public MainWindow(MainWindowViewModel vm)
        {
            this.InitializeComponent();
            this.DataContext = _vm = vm;
        }

        private async void ScanButton_Click(object sender, RoutedEventArgs e)
        {
            await _vm.StartScanAsync();
            // The flag is read only after the await, so it reflects the operation that just
            // finished.
            if (_vm.ShowFollowUpDialog) ShowFollowUp();
        }

        private async void RepairButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; == true turns an unset box into false.
            await _vm.StartRepairAsync(KillServiceBox.IsChecked == true);
            if (_vm.ShowFollowUpDialog) ShowFollowUp();
        }

        private async void DeepRepairButton_Click(object sender, RoutedEventArgs e)
        {
            await _vm.StartDeepRepairAsync();
            if (_vm.ShowFollowUpDialog) ShowFollowUp();
        }

        private void ResultButton_Click(object sender, RoutedEventArgs e)
        {
            ShowFollowUp();
        }

        /// <summary>
        /// Asks which office suite is in use; WPS users get the repair guide.
        /// </summary>
        private void ShowFollowUp()
        {
            // The WPS flag comes from the install core that App holds.
            var choice = new OfficeOrWpsChoiceWindow(((IAppBaseCtx)Application.Current).InstallerCore.IsWpsInstalled) { Owner = this };
            choice.ShowDialog();
            // Any other choice ends the follow-up here.
            if (choice.Result == OfficeOrWpsChoice.Wps)
            {
                new WpsRepairGuideWindow { Owner = this }.ShowDialog();
            }
        }
    }
}
