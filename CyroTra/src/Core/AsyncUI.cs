/*
 * Sets a named property on a dispatcher object by queuing the set on that object's dispatcher, so
 * a caller on any thread returns at once and the set runs later on the UI thread.
 */
using System.Windows.Threading;

namespace CyroTra
{
    public static class AsyncUI
    {
        /// <summary>
        /// 在控件的界面线程上设置其属性propertyName为value（可在任意线程调用）
        /// </summary>
        public static void UpdateControlUI(DispatcherObject control, string propertyName, object value)
        {
            control.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                control.GetType().GetProperty(propertyName).SetValue(control, value);
            }));
        }
    }
}
