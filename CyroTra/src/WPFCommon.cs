/*
 * WPF helpers grouped in one static class. FindParentElement and GetParentWindow walk the visual
 * tree upward. The wheel handler uses FindParentElement to reach an enclosing ListBox and scrolls
 * that list instead of the inner viewer. Other helpers scroll a list to its end, detect an IME
 * composition in progress, and swap the language resource dictionary on an element. Most of them
 * log exceptions to the console and swallow them.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyroTra;

public static class WPFCommon
{
    /// <summary>
    /// Does nothing when the list is null, empty or has no scroll viewer.
    /// </summary>
    public static void ScrollToBottom(ListBox listBox)
    {
        if (listBox?.Items?.Count > 0)
        {
            var scrollViewer = Common.GetScrollViewer(listBox);
            scrollViewer?.ScrollToBottom();
        }
    }

    /// <summary>
    /// Starts at the control's visual parent and climbs one level at a time. It returns null if no
    /// Window is above the control in the visual tree.
    /// </summary>
    public static Window GetParentWindow(UserControl userControl)
    {
        var parent = VisualTreeHelper.GetParent(userControl);
        while (parent != null)
        {
            if (parent is Window window)
            {
                return window;
            }

            parent = VisualTreeHelper.GetParent(parent);
        }

        return null;
    }

    /// <summary>
    /// Marking the event handled first stops the inner viewer from consuming the wheel. The
    /// enclosing ListBox then scrolls exactly one line per event, whatever the delta size. A
    /// positive delta goes up; zero or a negative delta goes down. With no ListBox ancestor, the
    /// wheel is swallowed and nothing scrolls.
    /// </summary>
    public static void MarkdownScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;
        try
        {
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent
            };

            var listBox = FindParentElement<ListBox>(sender as DependencyObject);
            if (listBox == null)
                return;
            var scrollViewer = Common.GetScrollViewer(listBox);
            if (scrollViewer == null)
                return;
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
            }
        }
        catch (Exception x)
        {
            Console.WriteLine("MarkdownScrollViewer_PreviewMouseWheel failed,");
        }
    }

    /// <summary>
    /// Recurses up the visual tree and returns the nearest ancestor of type T, never the child
    /// itself. It returns null when the root is reached or an exception is caught.
    /// </summary>
    public static T FindParentElement<T>(DependencyObject child) where T : class
    {
        T parent = null;
        try
        {
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return parent;
            if (parentObject is T)
            {
                parent = parentObject as T;
            }
            else
            {
                parent = FindParentElement<T>(parentObject);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return parent;
    } 
    
    /// <summary>
    /// Returns true only when the IME is on, not in alphanumeric mode, and the text ends with a
    /// letter. For example, "ab" gives true and "ab " gives false. Null or empty text, or a null
    /// box, gives false.
    /// </summary>
    public static bool IsInputMethodInputWord(TextBox textBox)
    {
        var inputWord = false;
        try
        {
            if (InputMethod.Current != null && InputMethod.Current.ImeState == InputMethodState.On
                                            && InputMethod.Current.ImeConversionMode !=
                                            ImeConversionModeValues.Alphanumeric &&
                                            textBox != null)
            {
                if (textBox.Text?.Length > 0 && char.IsLetter(textBox.Text[textBox.Text.Length - 1]))
                {
                    inputWord = true;
                }
            }
        }
        catch (Exception x)
        {
            Console.WriteLine(x.Message);
        }

        return inputWord;
    }
    

    /// <summary>
    /// For langName L it loads /CyroTra;component/Language/L.xaml. It falls back to en-US.xaml when
    /// the resource info is null or its stream cannot be read. Any exception leaves the element's
    /// dictionaries unchanged.
    /// </summary>
    public static void ReloadLang(FrameworkElement element, string langName)
    {
        try
        {
            // 新置入的语言资源文件
            var langStyle = new ResourceDictionary();
            var basePath = @"/CyroTra;component/Language";
            // 先在后续语言中找
            var resourceLocater = new Uri(basePath + @"/" + langName + ".xaml", UriKind.Relative);
            if (Application.GetResourceStream(resourceLocater) is not { Stream.CanRead: true })
            {
                resourceLocater = new Uri(basePath + @"/en-US.xaml", UriKind.Relative);
            }
            langStyle.Source = resourceLocater;
            Localization.CurrentLang = langStyle;
            // 动态设置 Lang
            // 先删除再添加:因为合并资源不会覆盖，只会重复出现
            var index = -1;
            // Only the first merged dictionary whose Source starts with basePath is swapped.
            // Replacing it in place keeps its position, so its lookup priority against later
            // merged dictionaries is unchanged.
            for (var i = 0; i < element.Resources.MergedDictionaries.Count; i++)
            {
                var mergedDictionary = element.Resources.MergedDictionaries[i];
                var tempUri = mergedDictionary.Source?.OriginalString;
                // Dictionaries built in code have no Source and are skipped. The null check runs
                // before StartsWith, so tempUri is never dereferenced while null.
                if (mergedDictionary.Source != null && tempUri.StartsWith(basePath))
                {
                    index = i;
                    break;
                }
            }

            if(index >= 0)
                element.Resources.MergedDictionaries[index] = langStyle;
            else
                element.Resources.MergedDictionaries.Add(langStyle);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
}
