using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyroTra
{
    /// <summary>
    /// 视图模型基类：属性变化通知
    /// </summary>
    public class MyNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(sender: this, e: new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns false and raises nothing when the value equals the field under
        /// EqualityComparer&lt;T&gt;.Default. The name passed explicitly overrides CallerMemberName.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(x: field, y: value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName: propertyName);
            return true;
        }
    }
}
