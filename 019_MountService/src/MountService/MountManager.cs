/*
 * Process-wide coordinator for the mount session: a lazily created singleton that owns one
 * reusable MonitorThread. ShowNotifyTray, ExtendTimeout and GetExpireTime act on that monitor
 * under mMountMgrLock. EndMount tears everything down in order: it dismounts everything, disposes
 * the monitor, notifies clients, releases the external locks and asks LocalServer to terminate.
 */
using System;
using System.Threading;
using MountService.Common;

namespace MountService
{
    public class MountManager
    {
        /// <summary>
        /// Double-checked locking. The unlocked null test avoids taking mInstLock once the instance
        /// exists, and the second test inside the lock stops two concurrent first callers from each
        /// creating one.
        /// </summary>
        private static MountManager inst = null;
        private static readonly object mInstLock = new object();
        public static MountManager Instance
        {
            get
            {
                if (inst == null)
                {
                    lock (mInstLock)
                    {
                        if (inst == null)
                        {
                            inst = new MountManager();
                        }
                    }
                }
                return inst;
            }
        }

        public MonitorThread MonThread
        {
            get { return this.mMonThread; }
        }

        #region Private
        /// <summary>
        /// Created once and reused. After Dispose, IsMonitorThread is false, so the next
        /// ShowNotifyTray starts a new thread on this same instance.
        /// </summary>
        private MonitorThread mMonThread = new MonitorThread();
        private readonly object mMountMgrLock = new object();
        #endregion Private

        #region Constructors
        private MountManager()
        {
        }

        ~MountManager()
        {
            Logger.LogUtil.Info("MountMgr.Destructor");
        }
        #endregion Constructors

        /// <summary>
        /// The first external mount starts the monitor thread with this timeout. Later mounts go
        /// through ModifyTimer without force, so they can only push expiry later.
        /// </summary>
        public void ShowNotifyTray(uint timeOut)
        {
            Logger.LogUtil.Trace("Enter. TimeOut=" + timeOut);
            lock (mMountMgrLock)
            {
                if (!mMonThread.IsMonitorThread)
                {
                    Logger.LogUtil.Debug("Mount.ShowNotifyTray - Create monitor thread.");
                    this.mMonThread.ThreadStart(timeOut);
                }
                else
                {
                    Logger.LogUtil.Debug("Mount.ShowNotifyTray - Monitor thread Exist.  Modify Timer");
                    this.mMonThread.ModifyTimer(timeOut);
                }
            }
            Logger.LogUtil.Trace("Exit");
        }

        public void EndMount()
        {
            Logger.LogUtil.Trace("Enter");

            lock (mMountMgrLock)
            {
                Logger.LogUtil.Debug("DisMount all mount points.. if not already dismounted.");
                MountUtil.DisMountAll();

                // False when called from MonitorThread.RunEnd, which has already disposed the
                // monitor.
                if (mMonThread.IsMonitorThread)
                {
                    Logger.LogUtil.Debug("Dispose the Monitor thread.");
                    mMonThread.Dispose();
                }

                MountEventNotifier.SendShutdownEvent();

                Logger.LogUtil.Debug("Unlocking, and Disconnecting from all COM objects(clients)");
                COMHelper.LockObjectExternal.Instance.UnLockExtList();
            }

            // Reason: When UnLockExtList and DisconnectObject, Client with expectations to receive calback event "OnShutdown() or OnDisMountAll()" will be fired.
            //          Now if client as expected receives event, it can call Unlock() then only release referene count 
            // so following is required after  UnLockExtList
            LocalServer.InterlockedDecrementObjectsCount();

            Logger.LogUtil.Debug("Terminate the server, if no other mount points.");
            // Reached at the end of every EndMount, whether it came from a timer expiry, a
            // dismount or a failed mount.
            LocalServer.TerminateServer();

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Returns true whether or not a monitor exists and whether or not the timeout was
        /// accepted. A shorter timeout leaves the expiry as it was.
        /// </summary>
        public bool ExtendTimeout(uint timeOut)
        {
            Logger.LogUtil.Trace("Enter. TimeOut=" + timeOut);
            lock (mMountMgrLock)
            {
                if (MonThread.IsMonitorThread)
                {
                    MonThread.ModifyTimer(timeOut);
                }
            }
            Logger.LogUtil.Trace("Exit");
            return true;
        }

        /// <summary>
        /// Reads the expiry under the manager lock, so the read cannot interleave with
        /// ShowNotifyTray, ExtendTimeout or EndMount changing the monitor.
        /// </summary>
        public bool GetExpireTime(ref DateTime expireTime)
        {
            bool retVal = false;
            Logger.LogUtil.Trace("Enter");
            lock (mMountMgrLock)
            {
                if (MonThread.IsMonitorThread)
                {
                    //ExpireTime is already in GMT
                    expireTime = MonThread.ExpireTime;
                    Logger.LogUtil.Debug("ExpireTime=" + expireTime.ToLocalTime().ToString("yyyy/MM/dd hh:mm:ss tt"));
                    retVal = true;
                }
            }
            Logger.LogUtil.Trace("Exit");
            return retVal;
        }
    } //class

}//namespace MountService
