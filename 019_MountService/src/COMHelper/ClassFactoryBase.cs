using System;
using System.Runtime.InteropServices;
using ComStandIn;

namespace COMHelper
{
    /// <summary>
    /// Class object of an out-of-process server: registers itself with COM (CoRegisterClassObject)
    /// for ClassId, and COM calls CreateInstance for each client. Subclasses make the objects.
    /// </summary>
    public class ClassFactoryBase : IClassFactory
    {
        private const uint REGCLS_SUSPENDED = 4;
        private static readonly Guid IID_IUnknown = Server.Helper.IID_IUnknown;

        private int mCookie;

        public uint ClassContext { get; set; }

        public Guid ClassId { get; set; }

        public uint Flags { get; set; }

        public virtual void CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
        }

        public virtual void LockServer(bool bLock)
        {
        }

        public bool RegisterClassObject()
        {
            mCookie = Com.RegisterClassObject(ClassId, CreateObject, (Flags & REGCLS_SUSPENDED) != 0);
            return true;
        }

        public void RevokeClassObject()
        {
            Com.RevokeClassObject(mCookie);
        }

        public static bool ResumeClassObjects()
        {
            Com.ResumeClassObjects();
            return true;
        }

        /// <summary>
        /// What COM does on a client's activation: asks the factory for IUnknown.
        /// </summary>
        private object CreateObject()
        {
            Guid iid = IID_IUnknown;
            IntPtr pUnk;
            CreateInstance(IntPtr.Zero, ref iid, out pUnk);
            try
            {
                return Marshal.GetObjectForIUnknown(pUnk);
            }
            finally
            {
                Marshal.Release(pUnk);
            }
        }
    }
}
