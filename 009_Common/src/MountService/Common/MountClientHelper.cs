using System;
using System.Diagnostics;
using ComStandIn;

namespace MountService.Common
{
    /// <summary>
    /// Client side of the mount service: activates its COM object by ProgID (starting the service
    /// when none is serving) and calls it for one mount type. Failures are kept for
    /// GetLastErrorMessage.
    /// </summary>
    public class MountClientHelper
    {
        private const string ProgId = "RENRILIO.MountService";
        private const string ServiceProcessName = "MountService";
        private const int EndServiceWaitMs = 10000;

        private readonly string mMountType;
        private ComObject mComObject;
        private IMount mMount;
        private IMountEventSource mEventSource;
        private string mLastError = String.Empty;

        public MountClientHelper(string mountType)
        {
            this.mMountType = mountType;
        }

        /// <summary>
        /// Gets the service's object, reusing one already held.
        /// </summary>
        public bool GetComObject()
        {
            if (IsComObject())
            {
                return true;
            }
            try
            {
                mComObject = Com.CreateInstance(ProgId);
                mMount = mComObject.As<IMount>();
                mEventSource = mComObject.As<IMountEventSource>();
                return true;
            }
            catch (Exception e)
            {
                mLastError = e.Message;
                return false;
            }
        }

        public bool IsComObject()
        {
            return mMount != null;
        }

        /// <summary>
        /// Lets go of the service's object; bFinalRelease (FinalReleaseComObject) drops every
        /// reference at once, which is the same here, where one is held.
        /// </summary>
        public void ReleaseComObject(bool bFinalRelease)
        {
            if (mComObject != null)
            {
                mComObject.Release();
            }
            mComObject = null;
            mMount = null;
            mEventSource = null;
        }

        public string GetLastErrorMessage()
        {
            return mLastError;
        }

        public IMount GetIMount()
        {
            return mMount;
        }

        public IMountEventSource GetIMountEventSource()
        {
            return mEventSource;
        }

        public bool MountPaths(MountInfo info, uint timeOut, bool isExternal, ref string[] mountPaths)
        {
            mLastError = String.Empty;
            return mMount.MountPaths(mMountType, info.Client, info.Server, info.Name, info.Options, info.PassPhrases,
                info.getBackupNamesArr(), info.getBackupTimesArr(), info.getBackupLevelsArr(), info.getSsidArr(),
                timeOut, isExternal, ref mountPaths, ref mLastError);
        }

        public bool DisMount(string name)
        {
            mLastError = String.Empty;
            return mMount.DisMount(mMountType, name, ref mLastError);
        }

        /// <summary>
        /// Without a mount type, dismounts every plug-in's mounts.
        /// </summary>
        public bool DisMountAll()
        {
            return mMountType == null ? mMount.DisMountAll() : mMount.DisMountAll(mMountType);
        }

        public bool IsMount(string name)
        {
            return IsComObject() && mMount.IsMount(mMountType, name);
        }

        /// <summary>
        /// mountPoints is null when the service returns no XML.
        /// </summary>
        public bool GetAllMountPoints(out MountPoints mountPoints)
        {
            string xml;
            bool bRet = mMountType == null ? mMount.GetAllMountPoints(out xml) : mMount.GetAllMountPoints(mMountType, out xml);
            mountPoints = String.IsNullOrEmpty(xml) ? null : MountPoints.FromXml(xml);
            return bRet;
        }

        /// <summary>
        /// The expiry of the timed mounts, in UTC; false when no mount is timed.
        /// </summary>
        public bool GetExpireTime(out DateTime expireTime)
        {
            expireTime = DateTime.MinValue;
            return mMount.GetExpireTime(ref expireTime);
        }

        public bool RegisterEvents(IMountEvent sink)
        {
            mComObject.Advise(typeof(IMountEvent), sink);
            return true;
        }

        public bool UnRegisterEvents()
        {
            mComObject.Unadvise(typeof(IMountEvent));
            return true;
        }

        /// <summary>
        /// Dismounts everything, which ends the service; a service process still running after
        /// EndServiceWaitMs is killed.
        /// </summary>
        public bool EndAllMountServiceProcesses()
        {
            bool bRet = mMount.DisMountAll();
            ReleaseComObject(true);
            foreach (Process p in Process.GetProcessesByName(ServiceProcessName))
            {
                try
                {
                    if (!p.WaitForExit(EndServiceWaitMs))
                    {
                        p.Kill();
                    }
                }
                catch (Exception e)
                {
                    mLastError = e.Message;
                    bRet = false;
                }
            }
            return bRet;
        }
    }
}
