/*
 * Base for objects that tell data-bound views which property has changed.
 */
using System;
using System.ComponentModel;

namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// NotificationObject支持属性改变的通知，是WPF进行数据绑定的基础。
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps the event's backing field out of binary serialization, so subscribers are not
        /// serialized along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
