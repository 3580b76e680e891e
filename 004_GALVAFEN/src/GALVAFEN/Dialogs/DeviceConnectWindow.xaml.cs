using System.Windows;
using NetworkConnect.Script;
using OBTAVEX;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using GALVAFEN.UserService;
using System.Windows.Controls;
using GALVAFEN.DataRecords;
using GALVAFEN.DataAccess;

namespace GALVAFEN.Dialogs
{
    /// <summary>
    /// None is 0, the value of an unset field of this type.
    /// </summary>
    public enum DeviceEq
    {
        None,
        Air,
        Normal
    }
}
