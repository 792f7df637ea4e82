/*
 * A user control for showing an alert that exposes its text and its MessageType as dependency
 * properties, so XAML can set, style or bind both, with "Default Message" and Info used when
 * nothing is set. After its markup is built, the control passes itself to a FontStyleAwareControl
 * and holds that object in a field for as long as the control lives.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    /// <summary>
    /// AlertMessageControl.xaml 的交互逻辑
    /// </summary>
    public partial class AlertMessageControl : UserControl
    {
        /// <summary>
        /// Keeps a reference to the object created in the constructor for the life of this control.
        /// </summary>
        private readonly FontStyleAwareControl _FontStyleAwareControl;

        /// <summary>
        /// Message 依赖属性
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(
                "Message",
                typeof(string),
                typeof(AlertMessageControl),
                new PropertyMetadata("Default Message"));

        /// <summary>
        /// Message 属性的 CLR 包装器
        /// </summary>
        public string Message
        {
            // Returns the effective value, so a binding, style or local value shows up here, and
            // the registered default applies when none is set.
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Type 依赖属性
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(
                "Type",
                typeof(MessageType),
                typeof(AlertMessageControl),
                new PropertyMetadata(MessageType.Info)); // 默认为Info类型

        /// <summary>
        /// Type 属性的 CLR 包装器
        /// </summary>
        public MessageType Type
        {
            get { return (MessageType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }


        public AlertMessageControl()
        {
            InitializeComponent();

            

            // Runs after InitializeComponent, so the object receives a control whose XAML children
            // already exist.
            _FontStyleAwareControl = new FontStyleAwareControl(this);
        }
    }
}
