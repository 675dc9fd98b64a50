using System;
using System.Runtime.InteropServices;

/// <summary>
/// Uses the standard IClassFactory IID, so COM can query the factory for it.
/// </summary>
[ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
public interface IClassFactory
{
	[PreserveSig]
	void CreateInstance(
        IntPtr pUnkOuter,
        ref Guid riid,
        out IntPtr ppvObject);

    [PreserveSig]
    void LockServer(bool bLock);
}
