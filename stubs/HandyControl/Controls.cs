// Stand-in for the HandyControl WPF control library (not served here). It holds only the
// controls, attached properties and event types that CyroTra's XAML and code use; each
// one behaves as the plain WPF control it derives from.
using System.Windows;
using System.Windows.Markup;
using HandyControl.Data;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]
[assembly: XmlnsPrefix("https://handyorg.github.io/handycontrol", "hc")]

namespace HandyControl.Data
{
    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

        public T Info { get; set; }
    }
}

namespace HandyControl.Tools
{
}

namespace HandyControl.Controls
{
    public class TextBox : System.Windows.Controls.TextBox { }

    public class TabControl : System.Windows.Controls.TabControl { }

    public class TabItem : System.Windows.Controls.TabItem { }

    public class SimplePanel : System.Windows.Controls.Grid { }

    /// <summary>A drop-down list whose items are checked on and off: a list box with multiple selection.</summary>
    public class CheckComboBox : System.Windows.Controls.ListBox
    {
        public CheckComboBox()
        {
            SelectionMode = System.Windows.Controls.SelectionMode.Multiple;
        }
    }

    /// <summary>
    /// In this stub the attached properties only store their values and draw nothing, unlike
    /// HandyControl, whose styled controls show the placeholder text and size the title column from
    /// them.
    /// </summary>
    public static class InfoElement
    {
        public static readonly DependencyProperty TitleWidthProperty = DependencyProperty.RegisterAttached(
            "TitleWidth", typeof(GridLength), typeof(InfoElement), new PropertyMetadata(GridLength.Auto));

        public static void SetTitleWidth(DependencyObject element, GridLength value) => element.SetValue(TitleWidthProperty, value);

        public static GridLength GetTitleWidth(DependencyObject element) => (GridLength)element.GetValue(TitleWidthProperty);

        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(null));

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);
    }

    /// <summary>A text box that holds a number between Minimum and Maximum and raises ValueChanged.</summary>
    public class NumericUpDown : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(System.EventHandler<FunctionEventArgs<double>>), typeof(NumericUpDown));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public event System.EventHandler<FunctionEventArgs<double>> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public NumericUpDown()
        {
            Text = Value.ToString();
        }

        /// <summary>
        /// Value changes only when typed text parses as a double; unlike HandyControl's
        /// NumericUpDown, this stub has no up and down buttons and no Increment step.
        /// </summary>
        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (double.TryParse(Text, out double v) && v != Value)
                Value = v;
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var ctrl = (NumericUpDown)d;
            double v = (double)value;
            return v < ctrl.Minimum ? ctrl.Minimum : v > ctrl.Maximum ? ctrl.Maximum : v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (NumericUpDown)d;
            if (ctrl.Text != e.NewValue.ToString())
                ctrl.Text = e.NewValue.ToString();
            ctrl.RaiseEvent(new FunctionEventArgs<double>(ValueChangedEvent, ctrl) { Info = (double)e.NewValue });
        }
    }
}
