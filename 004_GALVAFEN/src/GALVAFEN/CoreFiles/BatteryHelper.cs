/*
 * Declares two callback delegate types: one carries three battery levels, the other the type of a
 * connected device.
 */
using OBTAVEX;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;

namespace GALVAFEN.CoreFiles
{
    public delegate void OnDevBaterry(int BaseStation, int LeftHand, int RightHand);
    public delegate void OnDevConected(OBTAVEX.EValrevioDeviceType DevType);
}
