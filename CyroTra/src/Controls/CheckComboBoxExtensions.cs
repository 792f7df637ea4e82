/*
 * Lets the checked items of a HandyControl CheckComboBox be bound two-way to an outside IList.
 * Assigning the attached list copies its items into the combo box, and each later SelectionChanged
 * rewrites that same list in place. The list object itself is never replaced, only its contents.
 */
using HandyControl.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CyroTra.Controls
{
    public static class CheckComboBoxExtensions
    {
        /// <summary>
        /// Binds two-way by default, so a plain binding in XAML needs no Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.RegisterAttached("SelectedItems", typeof(IList),
            typeof(CheckComboBoxExtensions), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedItemsChanged));

        public static IList GetSelectedItems(DependencyObject obj)
        {
            return (IList)obj.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(DependencyObject obj, IList value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Assigning null only detaches the handler and leaves the combo box's current selection as
        /// it is. Assigning a list subscribes exactly once, because the handler is removed first.
        /// </summary>
        private static void OnSelectedItemsChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CheckComboBox comboBox)
            {
                // 先移除旧的事件处理器，防止重复绑定
                comboBox.SelectionChanged -= OnComboBoxSelectedItemsChanged;

                // 重新添加事件处理器
                if (e.NewValue != null)
                {
                    comboBox.SelectionChanged += OnComboBoxSelectedItemsChanged;

                    UpdateComboBoxSelectedItems(comboBox, e.NewValue as IList);
                }
            }
        }

        private static void OnComboBoxSelectedItemsChanged(
            object sender, RoutedEventArgs e)
        {
            if (sender is CheckComboBox comboBox)
            {
                var boundCollection = GetSelectedItems(comboBox);
                if (boundCollection == null)
                    return;

                // For example, checking a third item in a box that already has two checked leaves
                // the bound list holding all three, in the order of the combo box's SelectedItems.
                boundCollection.Clear();
                foreach (var item in comboBox.SelectedItems)
                {
                    boundCollection.Add(item);
                }
            }
        }

        private static void UpdateComboBoxSelectedItems(
            CheckComboBox comboBox, IList selectedItems)
        {
            if (selectedItems == null)
                return;

            // 暂时移除事件处理器
            comboBox.SelectionChanged -= OnComboBoxSelectedItemsChanged;

            try
            {
                comboBox.SelectedItems.Clear();
                foreach (var item in selectedItems)
                {
                    comboBox.SelectedItems.Add(item);
                }
            }
            finally
            {
                // 重新添加事件处理器
                comboBox.SelectionChanged += OnComboBoxSelectedItemsChanged;
            }
        }
    }
}
