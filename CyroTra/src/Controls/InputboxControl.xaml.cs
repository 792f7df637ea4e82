/*
 * Prompt dialog content with a text box that the constructor can prefill. OK and Cancel both raise
 * DialogClosed, store the result in OutputText and close whichever Window hosts the control.
 * Cancel reports null.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    /// <summary>
    /// InputboxControl.xaml 的交互逻辑
    /// </summary>
    public partial class InputboxControl : UserControl
    {
        public event System.Action<string> DialogClosed;

        public string OutputText { get; set; }

        public InputboxControl(string prompt, string defaultText)
        {
            InitializeComponent();
            DialogTitle.Text = prompt;

            if (!string.IsNullOrEmpty(defaultText))
            {
                InputTextBox.Text = defaultText;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogClosed fires before OutputText is assigned, so a handler that reads OutputText
            // sees its previous value. The event argument holds the new text.
            DialogClosed?.Invoke(InputTextBox.Text);
            OutputText = InputTextBox.Text;
            CloseParentWindow();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogClosed?.Invoke(null); // 传递null表示取消操作
            OutputText = null;
            CloseParentWindow();
        }
        private void CloseParentWindow()
        {
            // Closes whatever window hosts the control, such as a CustomDialogWindow. If the
            // control is not inside a window, nothing is closed.
            var parentWindow = Window.GetWindow(this);
            parentWindow?.Close();
        }
    }
}
