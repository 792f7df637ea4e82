/*
 * Code-behind for the user's message bubble. It exposes EditRechatCommand as a dependency property
 * with a null default, so XAML can bind a command into it. After loading its XAML, it attaches a
 * FontStyleAwareControl to itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyroTra.ChatUI
{
    /// <summary>
    /// OutputUserSend.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class UserBubbleCard : UserControl
    {
        /// <summary>
        /// This field keeps the helper referenced for as long as the bubble exists.
        /// </summary>
        FontStyleAwareControl _FontStyleAwareControl;

        /// <summary>
        /// The property is registered under the CLR property's own name, so bindings and
        /// GetValue/SetValue refer to the same entry.
        /// </summary>
        public static readonly DependencyProperty EditRechatCommandProperty = DependencyProperty.Register(nameof(EditRechatCommand), typeof(ICommand), typeof(UserBubbleCard), new PropertyMetadata(null));
        public ICommand EditRechatCommand
        {
            get => (ICommand)GetValue(EditRechatCommandProperty);
            set => SetValue(EditRechatCommandProperty, value);
        }

        public UserBubbleCard()
        {
            InitializeComponent();
            this._FontStyleAwareControl = new FontStyleAwareControl(this);
        }
    }
}
