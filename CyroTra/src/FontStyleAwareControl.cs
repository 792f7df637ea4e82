/*
 * Keeps a WPF element's resource dictionary in step with the shared font settings held by
 * FontStyleManager. On each Loaded event the wrapper subscribes its stored handler and copies the
 * full current snapshot into the element's Resources. Later change notifications copy only the
 * entries they carry. Unloaded unsubscribes that same handler instance, and a later Loaded
 * subscribes it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace CyroTra;

public class FontStyleAwareControl
{
    /// <summary>
    /// Kept in a field so Subscribe and Unsubscribe receive the same delegate. The weak event
    /// manager holds it only weakly, but the control's Loaded lambda captures this wrapper, so the
    /// control keeps both alive.
    /// </summary>
    private readonly EventHandler<UpdateEventArgs> _fontStyleChangedHandler;
    private readonly FrameworkElement _control;

    public FontStyleAwareControl(FrameworkElement control)
    {
        _fontStyleChangedHandler = OnFontStyleChanged;
        _control = control;

        _control.Loaded += (s, e) =>
        {
            FontStyleManager.Subscribe(_fontStyleChangedHandler);
            SetFontStyle(FontStyleManager.ReadAllStyleSettings());
        };
        _control.Unloaded += UserControl_Unloaded;
    }

    private void OnFontStyleChanged(object sender, UpdateEventArgs e)
    {
        SetFontStyle(e.UpdatedData);
    }

    private void SetFontStyle(Dictionary<string, object> data)
    {
        // Null or empty input changes nothing.
        if (data == null) return;
        if (data.Count < 1) return;
        // An exception partway through leaves the keys already written applied and skips the rest.
        try
        {
            foreach (var kvp in data)
            {
                // The family entry is rebuilt as a FontFamily from its string form. Other values,
                // the sizes, are stored as they are.
                if (kvp.Key == FontStyleManager.FontFamilyKey)
                {
                    _control.Resources[kvp.Key] = new FontFamily(kvp.Value.ToString());
                }
                else
                {
                    _control.Resources[kvp.Key] = kvp.Value;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
        }
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        FontStyleManager.Unsubscribe(_fontStyleChangedHandler);
    }
}
