/*
 * Model object pairing a lookup key with display text, raising property-change notifications
 * through the MVVM base class.
 */
using GalaSoft.MvvmLight;

namespace GALVAFEN.Model
{
    public class AndroidLogConfig : ViewModelBase
    {
        public AndroidLogConfig(string key,string displayName)
        {
            this.Key = key;
            this.DisplayName = displayName;
        }
        public string Key { get; set; }

        public string DisplayName { get; set; }
    }
}
