/*
 * Holds the text shown by the About panel, and every property stores its value through the base
 * class's SetField. Product and company start with built-in defaults, which BusinessAboutControl
 * replaces only when the OEM settings supply non-empty values.
 */
using System;
using System.Runtime.CompilerServices;

namespace CyroTra.Controls
{
    public class BusinessAboutMainViewModel : MyNotifyPropertyChanged
    {
        // 产品名称
        private string _productName = "OfficeAI";

        public string ProductName
        {
            get => _productName;
            set => SetField(ref _productName, value);
        }

        // 版本号
        private string _version;

        /// <summary>
        /// Starts as null and is assigned by BusinessAboutControl from the version string its
        /// caller passes in.
        /// </summary>
        public string Version
        {
            get => _version;
            set => SetField(ref _version, value);
        }

        // 公司名
        private string _companyName = "示例软件工作室";

        public string CompanyName
        {
            get => _companyName;
            set => SetField(ref _companyName, value);
        }

        // 联系方式
        private string _contactInfo;

        public string ContactInfo
        {
            get => _contactInfo;
            set => SetField(ref _contactInfo, value);
        }

    }
}
