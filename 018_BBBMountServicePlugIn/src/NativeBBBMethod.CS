using System;
using System.Runtime.InteropServices;

class NativeBBBMethod
{
    [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Unicode, EntryPoint = "bbbglr_mount",
        CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr bbbglr_mount(
        [MarshalAs(UnmanagedType.LPWStr)] string server,
        [MarshalAs(UnmanagedType.LPWStr)]
        string client, [MarshalAs(UnmanagedType.LPWStr)] string ssid, bool isGLR,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)]
        string[] options, int optionsLen, out IntPtr mountPath, ref IntPtr opaquedata);

    [DllImport("NativeMarshalHelpers.dll", CharSet = CharSet.Unicode, EntryPoint = "bbbglr_unmount",
        CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr bbbglr_unmount(IntPtr opaquedata);

    [DllImport("NativeMarshalHelpers.dll", SetLastError = true)]
    public static extern void FreeMsgPointer(IntPtr p);
}
