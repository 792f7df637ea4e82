/*
 * Runs an action synchronously on the WPF UI thread: inline when already there or when no WPF
 * Application exists, otherwise through Dispatcher.Invoke.
 */
using System;
using System.Windows;

namespace CyroTra
{
    public static class UiThreadHelper
    {
        /// <summary>
        /// 在WPF界面线程上执行；没有WPF应用（如宿主是Office）或已在界面线程时直接执行
        /// </summary>
        public static void RunOnUi(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
