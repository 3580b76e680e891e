/*
 * Declares Win32 interop shapes and two native callback signatures. PROCESS_INFORMATION and
 * STARTUPINFO follow the Win32 structures of the same names field for field, so field order and
 * types must not change. The two delegates use the cdecl calling convention. Their strings marshal
 * as ANSI.
 */
using GalaSoft.MvvmLight.Ioc;
using log4net;
using Microsoft.Win32;
using GALVAFEN.CoreFiles;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace GALVAFEN.Common
{
    public struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }
    public struct STARTUPINFO
    {
        public Int32 cb;
        public string lpReserved;
        public string lpDesktop;
        public string lpTitle;
        public int dwX;
        public int dwY;
        public int dwXSize;
        public int dwYSize;
        public int dwXCountChars;
        public int dwYCountChars;
        public int dwFillAttribute;
        public int dwFlags;
        public short wShowWindow;
        public short cbReserved2;
        public IntPtr lpReserved2;
        public IntPtr hStdInput;
        public IntPtr hStdOutput;
        public IntPtr hStdError;
    }
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate string ReceiveDataCallbackEventHandler(string code);

    /// <summary>
    /// A managed method behind ReceiveDataCallbackEventHandler hands its returned string back to
    /// native code as a newly marshaled ANSI copy, not as the managed string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate void ChangeChannelResultEventHandler(bool succeed);
}
