using System.ComponentModel;
using RenvoLor.Charts.Models;

namespace RenvoLor.Charts.Controllers
{
    /// <summary>
    /// The base of the controllers that feed a chart from its data view model.
    /// </summary>
    public abstract class ChartControllerBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseDataViewModel DataViewModel { get; }

        protected ChartControllerBase(BaseDataViewModel dvm)
        {
            DataViewModel = dvm;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
