/*
 * Declares the native driver interface's callback signatures, enums and packed data blocks. Every
 * delegate is cdecl, and every struct with Pack = 1 has no padding between its fields, so layouts
 * must match the native side exactly. ValrevioData nests NHmd, two NControler and NBaseStation,
 * each built on NTrackPos. ECallBackTypes indexes the callback kinds. DevComandPack carries a
 * fixed 64-byte command buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace OBTAVEX
{
    // basic callback signature
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void pfnKeyEvent(OBTAVEX.EValrevioDeviceType device, OBTAVEX.EControlerButtonType type);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void pfnVoidCallBack();
    /// <summary>
    /// The data block arrives by reference, so ValrevioData and every struct inside it must match
    /// the native layout byte for byte.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void pfnDataCallBack(ref OBTAVEX.ValrevioData valrevioData);
    /// <summary>
    /// Without a CharSet on the attribute, strContent marshals as an ANSI string, the default.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void pfnvoidCallBackString(string strContent);
    /// <summary>
    /// PackData arrives by reference, so the 64-byte inline buffer is marshaled into the managed
    /// BufferData array for the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void pfnDevCmd(OBTAVEX.EMsgPackType type, ref OBTAVEX.DevComandPack PackData);
    /// <summary>
    /// The bool marshals by default as a 4-byte Win32 BOOL, while bHasNewVersion is an explicit
    /// int.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void pfnDeviceInfo(int bHasNewVersion, bool IsSameSoftVersion);
    /// <summary>
    /// eUnknownDevice is -1, which keeps the real devices numbered consecutively from 0 to 4.
    /// </summary>
    public enum EValrevioDeviceType
    {
        eUnknownDevice = -1,
        eHmd = 0,
        eLeftController = 1,
        eRightController = 2,
        eBaseStation = 3,
        eCv1HeadAir = 4,
    }
    /// <summary>
    /// The touch directions use bits 0x100 to 0x800, which do not overlap the EControlerButtonType
    /// bits 0x01 to 0x20.
    /// </summary>
    public enum ETouchButtonType
    {
        eTouchUnknown = 0,
        eTouchPadUp = 0x100,
        eTouchPadDown = 0X200,
        eTouchPadLeft = 0x400,
        eTouchPadRight = 0X800,
    }
    /// <summary>
    /// Each value is a single bit, so NControler.Buttons can hold several at once; for example,
    /// Buttons 0x06 has both eTriggerBtn and eMenuBtn set.
    /// </summary>
    public enum EControlerButtonType
    {
        ePadBtn = 0x01,//右摇杆按下
        eTriggerBtn = 0x02,//扳机按下
        eMenuBtn = 0x04,//menu按下
        eSystemBtn = 0x08,//system按下
        eGripBtn = 0x10,//grip键按下
        ePadTouch = 0x20,//摇杆触碰
    }
    public enum ECallBackTypes {
        eOnButtonPressed = 0,
        eOnButtonRelease = 1,
        eOnButtonDoubleClicked = 2,
        eOnValrevioDriverStarted = 3,
        eOnValrevioDriverFinished = 4,
        eOnNewData = 5,
        eOnDeviceInfo = 6,
        eOnClientCommand = 7,
        eOnNewDataZmQ = 8,
        eOnButtonDoubleClickedZmQ = 9,
        eOnDevCmd = 10,
        eOnCmdSetResult=11,
        /// <summary>
        /// eCallBackCount follows the consecutive values 0 to 11, so it equals 12, the number of
        /// callback kinds.
        /// </summary>
        eCallBackCount
    };
    public enum EMsgPackType
    {
        eUnknownPackType = 0,
        eOnC1PackReturn = 1,
        eOnC3PackReturn = 2,
        eOnC5packReturn = 3,
        eOnACpackReturn = 4,
        eOnAA55PackReturn = 5,
        eOnSetCmdReturn = 6,
        eOnQuerryCmdReturn = 7,
    }
    public enum DataSourcMode
    {
        eUSBData=0,
        eNetWorkData,
        eFileRawData,
    }
    public enum EDeviceBattery
    {
        eShutDown,
        eLow,
        eMiddle,
        eHigh,
    }
    /// <summary>
    /// Has no StructLayout, but it holds only two floats, so the default sequential layout leaves
    /// no padding.
    /// </summary>
    public struct NVector2 {
        public float x;
        public float y;
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NTrackPos {
        public NVector3 Position;
        public NQuaternion Rotation;
        public NVector3 Velocity;
        public NVector3 AngularVelocity;
        public int Status;// tracker status (0 not work 1 tracked)
    };
    /// <summary>
    /// Pack = 1 puts KeyTravel directly after the one-byte PackNumber with no alignment gap, so the
    /// native struct must be packed the same way.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NControler {
        public NTrackPos TrackPos;
        public int Battery;
        public uint Buttons;
        public int Touched;
        public NVector2 TouchAxis;
        public NVector3 Acceleration;
        public NVector3 AngularAcceleration;
        public byte PackNumber;
        public float KeyTravel;//扳机键行程
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NHmd {
        public NTrackPos TrackPos;
        public NVector3 InitPostion;
        public NVector3 Acceleration;
        public NVector3 AngularAcceleration;
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NBaseStation {
        public NVector3 Position;
        public int Battery;
    };
    /// <summary>
    /// The field order here is the byte order of the native data block, and reordering it would
    /// shift every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ValrevioData {
        public NHmd HmdData;
        public NControler LeftHand;
        public NControler RightHand;
        public NBaseStation BaseStation;
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RunDbgCtrData
    {
        public Int32 PackLost;
        public Int32 SyncLost;
        public Int32 USBLost;
        public float UdpTimeLast;
        public float NavProcessTime;//us
        public float RawNavDistance;//mm
    };
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RunDbgHandData
    {
        public RunDbgCtrData LeftDbgCtrData;
        public RunDbgCtrData RightDbgCtrData;
    }
    /// <summary>
    /// Groups three RunDbgCtrData snapshots, labelled minimum, maximum and total, with a sample
    /// count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ResultHandData
    {
        public RunDbgCtrData MinDbgCtrData;
        public RunDbgCtrData MaxDbgCtrData;
        public RunDbgCtrData TotalDbgCtrData;
        public Int32 DataCount;
    }
    public enum EDriverMode
    {
        eHomeBasedUsb_HMD=0,
        eHomeBasedWired_HMD,
        eHomeBasedWireless_HMD,
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DevComandPack {
        /// <summary>
        /// SizeConst fixes the inline buffer at 64 bytes, so marshaling copies exactly that many
        /// bytes to or from the native pack.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] BufferData;
    }
}
