/*
 * Enumerates environment-check results: ENoError is zero, so a zero value means no problem, and
 * the later error values run from 1 to 4.
 */
using log4net;
using NetFwTypeLib;
using GALVAFEN.Common;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Forms;

namespace GALVAFEN.CoreFiles
{
    public enum EEnvErrorType
    {
        ENoError = 0,
        ENotWin10,
        EGraphicsCardNotSuport,
        EGraphicsCardDriverNeedUpdate,
        ESteamVrNotInstall,
    }

}
