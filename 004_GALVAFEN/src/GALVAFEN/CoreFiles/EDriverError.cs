/*
 * Lists internal driver-install outcome codes: eSuccess is zero, and each later failure code
 * counts up by one from it.
 */
using log4net;
using System.Net.NetworkInformation;
using NetFwTypeLib;
using Microsoft.Win32;
using GALVAFEN.CoreFiles;
using System.Windows;

namespace GALVAFEN.CoreFiles
{
    enum EDriverError
    {
        eSuccess = 0,
        eNotFindOpenvrReg,
        eReadConfigFail,
        ePathFileNotExist,
        eCannotOpenFile,
        eJsonFormatError,
        eInstallDriverFail,
    }
}
