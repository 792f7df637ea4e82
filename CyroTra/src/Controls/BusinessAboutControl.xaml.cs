/*
 * Builds the About panel. The constructor fills a BusinessAboutMainViewModel from OEM settings and
 * the caller's version string, then makes it the data context so the XAML bindings read those
 * values.
 */
using CyroTra.oem;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    /// <summary>
    /// BusinessAboutControl.xaml 的交互逻辑
    /// </summary>
    public partial class BusinessAboutControl : UserControl
    {
        private BusinessAboutMainViewModel _MainVM = new BusinessAboutMainViewModel();
        public BusinessAboutControl(OEMConfigManager oemConfigMgr, string appVersion)
        {
            InitializeComponent();

            InitOEMInfo(oemConfigMgr, appVersion);

            this.DataContext = _MainVM;
        }

        /// <summary>
        /// A null manager makes every lookup yield null, so the product, company and contact keep
        /// the view model's defaults, and empty strings from the manager are ignored the same way.
        /// Only Version is always overwritten, even when it is null.
        /// </summary>
        private void InitOEMInfo(OEMConfigManager oemConfigMgr, string appVersion)
        {
            // AppTitle
            string appTitle = oemConfigMgr?.GetAppTitle();
            if (!string.IsNullOrEmpty(appTitle))
            {
                _MainVM.ProductName = appTitle;
            }
            
            // Version
            _MainVM.Version = appVersion;

            var company = oemConfigMgr?.GetAppCompany("");
            if (!string.IsNullOrEmpty(company))
            {
                _MainVM.CompanyName = company;
            }


            var url = oemConfigMgr?.GetBrandContactDetails((""));
            if (!string.IsNullOrEmpty(url))
            {
                _MainVM.ContactInfo = url;
            }
        }
    }
}
