using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace CyroTra.Helper
{
    /// <summary>
    /// {helper:Localization Key}: the language dictionary's value for the key.
    /// </summary>
    public class Localization : MarkupExtension
    {
        public Localization(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            object value = CyroTra.Localization.Find(Key) ?? Key;
            // A Setter's Value is not converted by the XAML reader when it comes from an
            // extension, so it is converted here to the type of the property it sets.
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            Type type = (target?.TargetObject as Setter)?.Property?.PropertyType;
            if (type != null && !type.IsInstanceOfType(value))
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value.ToString());
            }
            return value;
        }

        public static readonly DependencyProperty ForEasyReading2Property =
            DependencyProperty.RegisterAttached("ForEasyReading2", typeof(string), typeof(Localization));

        public static string GetForEasyReading2(DependencyObject obj)
        {
            return (string)obj.GetValue(ForEasyReading2Property);
        }

        public static void SetForEasyReading2(DependencyObject obj, string value)
        {
            obj.SetValue(ForEasyReading2Property, value);
        }
    }
}
