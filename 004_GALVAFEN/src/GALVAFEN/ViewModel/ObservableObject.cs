/*
 * Implements INotifyPropertyChanged; subclasses call RaisePropertyChanged with a property name to
 * notify any subscribed listeners.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GALVAFEN.ViewModel
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
