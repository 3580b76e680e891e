/*
 * Declares interop shapes for the window composition attribute call.
 * WindowCompositionAttributeData.Data is a raw IntPtr, so an AccentPolicy has to be copied into
 * unmanaged memory, and its byte size has to go into SizeOfData. Only the accent policy attribute,
 * 19, is defined.
 */
using System;

namespace GALVAFEN
{
    internal enum AccentState
    {
        ACCENT_DISABLED = 0,
        ACCENT_ENABLE_GRADIENT = 1,
        ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,
        ACCENT_ENABLE_BLURBEHIND = 3,
        ACCENT_INVALID_STATE = 4,
    }

    internal struct AccentPolicy
    {
        public AccentState AccentState;
        public int AccentFlags;
        public int GradientColor;
        public int AnimationId;
    }

    internal enum WindowCompositionAttribute
    {
        WCA_ACCENT_POLICY = 19,
    }

    internal struct WindowCompositionAttributeData
    {
        public WindowCompositionAttribute Attribute;
        public IntPtr Data;
        public int SizeOfData;
    }
}
