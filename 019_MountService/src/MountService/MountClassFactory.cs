/*
 * COM class factory for Mount. It hands out new Mount objects registered with MountEventNotifier
 * and maps LockServer calls onto LocalServer's lock count.
 */
using System;
using System.Runtime.InteropServices;


namespace MountService
{
    class MountClassFactory : COMHelper.ClassFactoryBase
    {
        /// <summary>
        /// Requests for IMount, IDispatch and IUnknown each get a fresh Mount returned as its
        /// IMount interface pointer. Any other IID raises E_NOINTERFACE. Each new Mount's base
        /// constructor increments the server's object count.
        /// </summary>
        public override void CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            Logger.LogUtil.Trace("Enter");
            Logger.LogUtil.Debug("Requesting Interface : " + riid.ToString());

            //Just support this interface for now
            if ((riid == Marshal.GenerateGuidForType(typeof(IMount))) ||
                (riid == COMHelper.Server.Helper.IID_IDispatch)        ||
                (riid == COMHelper.Server.Helper.IID_IUnknown))
            {
                Mount mountToRet = new Mount();
                MountEventNotifier.Register(mountToRet);
                ppvObject = Marshal.GetComInterfaceForObject(mountToRet, typeof(IMount));

                Logger.LogUtil.Debug("Mount Object and Interface created.");
            }
            else
            {
                throw new COMException("No Interface", unchecked((int)0x80004002));  //E_NOINTERFACE = unchecked((int)0x80004002) in Winerror.h
            }

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Both locking and unlocking end with AttemptToTerminateServer, so the server gets a
        /// chance to exit after an unlock.
        /// </summary>
        public override void LockServer(bool bLock)
        {
            Logger.LogUtil.Trace("Enter");

            if (bLock)
            {
                Logger.LogUtil.Debug("LockServer, call InterlockedIncrementServerLockCount");
                LocalServer.InterlockedIncrementServerLockCount();
            }
            else
            {
                Logger.LogUtil.Debug("LockServer, call InterlockedDecrementServerLockCount");
                LocalServer.InterlockedDecrementServerLockCount();
            }

            Logger.LogUtil.Debug("LockServer, call AttemptToTerminateServer");
            LocalServer.AttemptToTerminateServer();
            Logger.LogUtil.Trace("Exit");
        }
    } //class
} //namespace MountService
