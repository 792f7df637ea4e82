/*
 * Plain data carriers for runtime settings. They are a change event pairing a change type with a
 * payload, a font size tagged with its font type, and the AppSettings values passed to
 * FontStyleManager.SetAllFontsStyle.
 */
using System;

namespace CyroTra;

public class SettingChangedEventArgs : EventArgs
{
    public EnumSettingChangedType EventType;
    public object Data;
}

public class SettingFontSizeArgs
{
    public EnumFontType FontType;
    public double FontSize { get; set; }
}

/// <summary>
/// AppSettings is a struct, so it is copied on assignment. A default instance has a null family and
/// all sizes at zero.
/// </summary>
public struct AppSettings
{
    public string SelectedFontFamily { get; set; }
    public double ControlFontSizeNormal { get; set; }
    public double ControlFontSizeLarge { get; set; }
    public double DescriptionFontSizeSmall { get; set; }
    public double ButtonFontSizeSmall { get; set; }
}
