/*
 * Shows one uploaded file through three dependency properties: FileImg, FileName and FileSize. The
 * constructor makes the control its own DataContext, so any DataContext inherited from a parent is
 * replaced. Bindings set on this control from outside therefore need an explicit source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyroTra.Controls
{
    /// <summary>
    /// UploadFileBorder.xaml 的交互逻辑
    /// </summary>
    public partial class UploadFileBorder : UserControl
    {
        /// <summary>
        /// Left unset, the image is null and both texts are empty strings rather than null.
        /// </summary>
        public static readonly DependencyProperty FileImgProperty =
            DependencyProperty.Register("FileImg", typeof(ImageSource), typeof(UploadFileBorder), new PropertyMetadata(null));

        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(UploadFileBorder), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FileSizeProperty =
            DependencyProperty.Register("FileSize", typeof(string), typeof(UploadFileBorder), new PropertyMetadata(string.Empty));

        public UploadFileBorder()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public ImageSource FileImg
        {
            get { return (ImageSource)GetValue(FileImgProperty); }
            set { SetValue(FileImgProperty, value); }
        }

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public string FileSize
        {
            get { return (string)GetValue(FileSizeProperty); }
            set { SetValue(FileSizeProperty, value); }
        }
    }
}
