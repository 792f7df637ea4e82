/*
 * Holds process-wide font settings in a static dictionary keyed by resource names, and tells
 * subscribers when one changes. SetFontStyle writes only keys that already exist, and only when
 * the value differs. It then raises a notification carrying just that key. ReadAllStyleSettings
 * builds a fresh full snapshot for controls that are loading. Subscribers are held through
 * WeakEventManager, so each owner must keep its own reference to its handler.
 */
using System;
using System.Collections.Generic;

namespace CyroTra;

/// <summary>
/// When raised from SetFontStyle, UpdatedData holds exactly one entry.
/// </summary>
public class UpdateEventArgs : EventArgs
{
    public Dictionary<string, object> UpdatedData { get; }

    public UpdateEventArgs(Dictionary<string, object> updatedData)
    {
        UpdatedData = updatedData;
    }
}

public static class FontStyleManager
{
    /// <summary>
    /// These are mutable statics. The dictionary below copies their values at type initialization,
    /// so changing them later does not alter the stored settings.
    /// </summary>
    public static double ControlFontSizeNormalDefault = 12;
    public static double ControlFontSizeLargeDefault = 16;
    public static double ControlFontSizeSmallDefault = 10;
    public static double DescriptionFontSizeSmallDefault = 10;
    public static double ButtonFontSizeSmallDefault = 10;
    public static string FontFamilyDefault = "Microsoft YaHei";

    public const string ControlFontSizeLarge = "ControlFontSize.Large";
    /// <summary>
    /// ControlFontSizeMedium has no entry in the dictionary. GetFontStyle therefore returns the
    /// caller's default for it, and SetFontStyle ignores it.
    /// </summary>
    public const string ControlFontSizeMedium = "ControlFontSize.Medium";
    public const string ControlFontSizeNormal = "ControlFontSize.Normal";
    public const string ControlFontSizeSmall = "ControlFontSize.Small";
    public const string DescriptionFontSizeSmall = "DescriptionFontSize.Small";
    public const string ButtonFontSizeSmall = "ButtonFontSize.Small";
    public const string FontFamilyKey = "AllFontFamily";

    private static readonly WeakEventManager<UpdateEventArgs> _weakEventManager = new WeakEventManager<UpdateEventArgs>();

    /// <summary>
    /// No code here adds or removes keys, so the dictionary always has these six entries.
    /// </summary>
    private static Dictionary<string, object> _fontStyles = new()
    {
        { ControlFontSizeLarge, ControlFontSizeLargeDefault },
        { ControlFontSizeNormal, ControlFontSizeNormalDefault },
        { ControlFontSizeSmall, ControlFontSizeSmallDefault },
        { DescriptionFontSizeSmall, DescriptionFontSizeSmallDefault },
        { ButtonFontSizeSmall, ButtonFontSizeSmallDefault },
        { FontFamilyKey, FontFamilyDefault }
    };

    /// <summary>
    /// The cast unboxes, so T must match the stored type exactly. Sizes are boxed doubles, so
    /// GetFontStyle&lt;int&gt;(ControlFontSizeLarge, 0) throws InvalidCastException.
    /// </summary>
    public static T GetFontStyle<T>(string key, T defaultValue)
    {
        return _fontStyles.ContainsKey(key) ? (T)_fontStyles[key] : defaultValue;
    }

    /// <summary>
    /// Unknown keys are ignored silently. Equals compares boxed values: setting 12.0 over 12.0
    /// raises nothing, while 14.0 over 12.0 stores 14.0 and raises an event carrying only that key
    /// with 14.0. The stored value takes the boxed type of T.
    /// </summary>
    public static void SetFontStyle<T>(string key, T value)
    {
        if (_fontStyles.ContainsKey(key) && !_fontStyles[key].Equals(value))
        {
            _fontStyles[key] = value;
            var data = new UpdateEventArgs(new Dictionary<string, object> { { key, value } });
            _weakEventManager.Raise(null, data);
        }
    }

    /// <summary>
    /// Returns a new dictionary on each call, so callers may change it without affecting the stored
    /// settings.
    /// </summary>
    public static Dictionary<string, object> ReadAllStyleSettings()
    {
        return new Dictionary<string, object>
        {
            { ControlFontSizeLarge, GetFontStyle(ControlFontSizeLarge, ControlFontSizeLargeDefault) },
            { ControlFontSizeNormal, GetFontStyle(ControlFontSizeNormal, ControlFontSizeNormalDefault) },
            { ControlFontSizeSmall, GetFontStyle(ControlFontSizeSmall, ControlFontSizeSmallDefault) },
            { DescriptionFontSizeSmall, GetFontStyle(DescriptionFontSizeSmall, DescriptionFontSizeSmallDefault) },
            { ButtonFontSizeSmall, GetFontStyle(ButtonFontSizeSmall, ButtonFontSizeSmallDefault) },
            { FontFamilyKey, GetFontStyle(FontFamilyKey, FontFamilyDefault) }
        };
    }

    /// <summary>
    /// Each changed property raises its own event, so subscribers can receive up to five separate
    /// notifications. ControlFontSizeSmall is not taken from AppSettings. An exception stops the
    /// remaining assignments and keeps the earlier ones.
    /// </summary>
    public static void SetAllFontsStyle(AppSettings styleSettings)
    {
        try
        {
            SetFontStyle(ControlFontSizeLarge, styleSettings.ControlFontSizeLarge);
            SetFontStyle(ControlFontSizeNormal, styleSettings.ControlFontSizeNormal);
            SetFontStyle(DescriptionFontSizeSmall, styleSettings.DescriptionFontSizeSmall);
            SetFontStyle(ButtonFontSizeSmall, styleSettings.ButtonFontSizeSmall);
            SetFontStyle(FontFamilyKey, styleSettings.SelectedFontFamily);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
        }
    }

    /// <summary>
    /// Only a weak reference is kept. A handler whose owner drops it is collected and stops
    /// receiving events.
    /// </summary>
    public static void Subscribe(EventHandler<UpdateEventArgs> eventHandler)
    {
        _weakEventManager.Subscribe(eventHandler);
    }

    public static void Unsubscribe(EventHandler<UpdateEventArgs> eventHandler)
    {
        _weakEventManager.Unsubscribe(eventHandler);
    }
}
