/*
 * Declares DeviceEq, a three-way choice whose default value, None, is 0, because its members carry
 * no explicit numbers.
 */
using System.Windows;
using OBTAVEX;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using System.Windows.Controls;
using GALVAFEN.DataRecords;

namespace GALVAFEN.Dialogs
{
    public enum DeviceEq
    {
        None,
        Air,
        Normal
    }
}
