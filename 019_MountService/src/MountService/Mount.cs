/*
 * Exposes mounting to COM clients as a local-server object. Each call checks the mount type with
 * PlugInManager, obtains an initialised plugin and forwards the work to it or to MountUtil. A
 * successful mount from an external caller with a nonzero timeout registers this object with
 * LockObjectExternal and starts or extends the monitor's expiry timer through MountManager. When a
 * failed mount or a successful dismount leaves no mount points, MountManager.EndMount shuts the
 * service down. The class also declares COM events and regasm registration hooks, and it inherits
 * object counting from RefCountObjectBase.
 */
using System;
using System.Runtime.InteropServices;

using COMHelper;
using MountService.Common;

namespace MountService
{
    /// <summary>
    /// ComSourceInterfaces publishes IMountEvent as the outgoing event interface.
    /// ClassInterfaceType.None means clients reach the object only through the interfaces it
    /// implements, such as IMount.
    /// </summary>
    [ComSourceInterfaces(typeof(IMountEvent))]
    [ComVisible(true)]
    [Guid("c4b296c2-d3cf-4d13-8c49-b9e724292f43")]
    [ProgId("RENRILIO.MountService")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Mount : RefCountObjectBase, IMount, IMountEventSourceInt, IMountEventSource
    {
        #region Constructors
        // The compiler will generate a default constructor for us

        ~Mount()
        {
            // Only logs. The RefCountObjectBase finalizer runs after this and decrements the
            // server's object count.
            Logger.LogUtil.Info("Mount.Destructor");
        }
        #endregion

        #region IMount implementation
        /// <summary>
        /// Mounts one backup and returns its path in mountPath. Options are scanned for a debug
        /// level first so logging is configured before anything else logs. If the mount type is
        /// unknown or validation fails, it returns false without touching the server's lifetime,
        /// and errMessage then holds the validator's text.
        /// </summary>
        [ComVisible(true)]
        public bool MountPath(String mountType, String client, String server, String name,
                                                        String[] options, String passPhrases,
                                                        string backupName, string backupTime, string backupLevel, string ssId,
                                                        uint timeOut, bool isExternal,
                                                        ref string mountPath, ref string errMessage)
        {
            bool retVal = false;
            // Cleared up front so a failed call returns an empty path. The same empty value is
            // passed into MountInfo.
            mountPath = String.Empty;

            //*Options are coming as /debug=2/json/consoleOn
            //*So check if there is "debug=". Then parse
            int debugLevel = 0;
            // Logging is reconfigured only when a debug= option is present; otherwise the current
            // logger settings stay.
            if (MountUtil.ParseOptionsForDebugLevel(options, ref debugLevel))
            {
                Logger.LogUtil.ParseDebugLevelValue(debugLevel);
                Logger.LogMsgUtil.OpenEx();
                Logger.LogUtil.InitInfo();
            }

            Logger.LogUtil.Trace("Enter");

            if (!PlugInManager.Instance.IsMountType(mountType))
            {
                Logger.LogUtil.Debug("MountType " + mountType + " cannot be found.");
                return retVal;
            }

            if (!MountUtil.ValidateInputParams(client, server, name, options, passPhrases, backupName, backupTime, backupLevel, ssId, ref errMessage))
            {
                Logger.LogUtil.Debug("Validating Input Parameters has failed.  Error: " + errMessage);
                return retVal;
            }

            Logger.LogUtil.Debug("Input Param - isExternal=" + isExternal);

            // Clamps timeOut into the range MountUtil allows before it reaches the monitor timer.
            MountUtil.SetValidTimeoutInMinMax(ref timeOut);
            Logger.LogUtil.Debug("Timeout= " + timeOut);

            MountService.Common.IMountPlugin plugin = null;
            if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
            {
                // A one-slot array because the plugin API works on arrays. The plugin may replace
                // it, so it is checked for null and length before element 0 is read.
                string[] mountPaths = new String[1];
                MountInfo mountInfo = new MountInfo(client, server, name, options, passPhrases,
                    backupName, backupTime, backupLevel, ssId, mountPath);

                retVal = plugin.MountPaths(mountInfo, ref mountPaths);
                Logger.LogUtil.Debug("MountPath Result=" + retVal);

                if (retVal)
                {
                    // A true result with no paths is logged as an error but still returned as
                    // success, with mountPath left empty.
                    if (mountPaths != null && mountPaths.Length > 0)
                    {
                        mountPath = mountPaths[0];
                        if (!String.IsNullOrEmpty(mountPath))
                        {
                            Logger.LogUtil.Debug("MountPath=" + mountPath);
                        }
                    }
                    else
                    {
                        Logger.LogUtil.Error("No MountPath Returned");
                    }
                }
            }

            // Only an external caller with a nonzero timeout gets an expiry. LockExt registers
            // this object with LockObjectExternal, which EndMount later releases through
            // UnLockExtList. ShowNotifyTray either starts the monitor thread or, if one is already
            // running, lengthens its timer; a shorter timeout is ignored.
            if (retVal)
            {
                SendMountEvent(name);

                // Check if it is InProc.  If it's external, then setup the monitor window.
                if (isExternal && (timeOut > 0U))
                {
                    //LockExt can be called during the hand-shake to avoid the expiration
                    LockObjectExternal.Instance.LockExt(this);

                    //NotifyIcon must be created within another thread                        
                    MountManager.Instance.ShowNotifyTray(timeOut);
                }
            }
            else //if mounts have failed
            {
                Logger.LogUtil.Debug("Mount has failed, get error message");
                // plugin is null when GetAndInitPlugin failed, and errMessage then stays as the
                // caller passed it in.
                if (plugin != null)
                {
                    errMessage = plugin.LastError;
                    plugin.ClearLastError();
                }

                // A failed mount with nothing else mounted ends the whole service through
                // EndMount, including the monitor thread and the external locks.
                if (!MountUtil.IsMount())
                {
                    Logger.LogUtil.Debug("No mount point, so end the mount service");
                    MountManager.Instance.EndMount();
                }
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// Same flow as MountPath, but for several backups in one call. mountPaths is passed into
        /// MountInfo and is also replaced by the plugin's result. Unlike MountPath, a success that
        /// returns no paths is not logged as an error.
        /// </summary>
        public bool MountPaths(String mountType, String client, String server, String name,
                                                        String[] options, String passPhrases,
                                                        string[] backupNames, string[] backupTimes, string[] backupLevels, string[] ssIds,
                                                        uint timeOut, bool isExternal,
                                                        ref String[] mountPaths, ref string errMessage)
        {
            bool retVal = false;

            //*Options are coming as /debug=2/json/consoleOn
            //*So check if there is "debug=". Then parse
            int debugLevel = 0;
            if (MountUtil.ParseOptionsForDebugLevel(options, ref debugLevel))
            {
                Logger.LogUtil.ParseDebugLevelValue(debugLevel);
                Logger.LogMsgUtil.OpenEx();
                Logger.LogUtil.InitInfo();
            }

            Logger.LogUtil.Trace("Enter");

            if (!PlugInManager.Instance.IsMountType(mountType))
            {
                Logger.LogUtil.Debug("MountType " + mountType + " cannot be found.");
                return retVal;
            }

            if (!MountUtil.ValidateInputParams(client, server, name, options, passPhrases, backupNames, backupTimes, backupLevels, ssIds, ref errMessage))
            {
                Logger.LogUtil.Debug("Validating Input Parameters has failed.  Error: " + errMessage);
                return retVal;
            }

            Logger.LogUtil.Debug("Input Param - isExternal=" + isExternal);

            MountUtil.SetValidTimeoutInMinMax(ref timeOut);
            Logger.LogUtil.Debug("Timeout= " + timeOut);

            MountService.Common.IMountPlugin plugin = null;
            if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
            {
                MountInfo mountInfo = new MountInfo(client, server, name, options, passPhrases,
                    backupNames, backupTimes, backupLevels, ssIds, mountPaths);

                retVal = plugin.MountPaths(mountInfo, ref mountPaths);
                Logger.LogUtil.Debug("MountPaths Result=" + retVal);

                // Paths are logged whenever present, even when the plugin reported failure.
                if (mountPaths != null && mountPaths.Length > 0)
                {
                    Logger.LogUtil.Debug("MountPaths=" + String.Join(",", mountPaths));
                }
            }

            if (retVal)
            {
                SendMountEvent(name);

                // Check if it is InProc.  If it's external, then setup the monitor window.
                if (isExternal && (timeOut > 0U))
                {
                    //LockExt can be called during the hand-shake to avoid the expiration
                    LockObjectExternal.Instance.LockExt(this);

                    //NotifyIcon must be created within another thread                        
                    MountManager.Instance.ShowNotifyTray(timeOut);
                }
            }
            else //if mounts have failed
            {
                Logger.LogUtil.Debug("Mount has failed, get error message");
                if (plugin != null)
                {
                    errMessage = plugin.LastError;
                    plugin.ClearLastError();
                }

                if (!MountUtil.IsMount())
                {
                    Logger.LogUtil.Debug("No mount point, so end the mount service");
                    MountManager.Instance.EndMount();
                }
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// Returns false with errMessage untouched when name is null or empty or the type is
        /// unknown. A successful dismount ends the service if MountUtil.IsMount reports no mount
        /// points left. A failure copies the plugin's last error but, unlike the mount methods,
        /// does not clear it.
        /// </summary>
        [ComVisible(true)]
        public bool DisMount(String mountType, String name, ref String errMessage)
        {
            bool retVal = false;

            Logger.LogUtil.Trace("Enter");
            Logger.LogUtil.Debug("Params - name=" + name);

            if (!PlugInManager.Instance.IsMountType(mountType))
            {
                Logger.LogUtil.Debug("MountType " + mountType + " cannot be found.");
                return retVal;
            }

            if (!String.IsNullOrEmpty(name))
            {
                MountService.Common.IMountPlugin plugin = null;
                if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
                {
                    retVal = plugin.DisMount(name);
                    Logger.LogUtil.Debug("DisMount Result=" + retVal);
                }

                if (retVal)
                {
                    SendDisMountEvent(name);

                    if (!MountUtil.IsMount())
                    {
                        Logger.LogUtil.Debug("No mount point, so end the mount service");
                        MountManager.Instance.EndMount();
                    }
                }
                else
                {
                    if (plugin != null)
                    {
                        errMessage = plugin.LastError;
                    }
                }
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// Only a successful dismount of this type can end the service. A failure leaves the
        /// service running even if nothing remains mounted.
        /// </summary>
        [ComVisible(true)]
        public bool DisMountAll(String mountType)
        {
            bool retVal = false;

            Logger.LogUtil.Trace("Enter");

            if (!PlugInManager.Instance.IsMountType(mountType))
            {
                Logger.LogUtil.Debug("MountType " + mountType + " cannot be found.");
                return retVal;
            }

            MountService.Common.IMountPlugin plugin = null;
            if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
            {
                retVal = plugin.DisMountAll();
                if (retVal)
                {
                    Logger.LogUtil.Debug("DisMountAll successfull for mount type:" + mountType);
                    if (!MountUtil.IsMount())
                    {
                        Logger.LogUtil.Debug("No mount point, so end the mount service");
                        MountManager.Instance.EndMount();
                    }
                }
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// Dismounts through MountUtil without naming a type. It then ends the service whenever
        /// nothing remains mounted, whatever the dismount result was.
        /// </summary>
        [ComVisible(true)]
        public bool DisMountAll()
        {
            Logger.LogUtil.Trace("Enter");

            bool retVal = MountUtil.DisMountAll();

            if (!MountUtil.IsMount())
            {
                Logger.LogUtil.Debug("No mount point, so end the mount service");
                MountManager.Instance.EndMount();
            }


            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// There is no IsMountType check here; false is returned whenever GetAndInitPlugin cannot
        /// supply a plugin for mountType.
        /// </summary>
        [ComVisible(true)]
        public bool IsMount(String mountType)
        {
            bool retVal = false;

            Logger.LogUtil.Trace("Enter.");
            MountService.Common.IMountPlugin plugin = null;
            if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
            {
                retVal = plugin.IsMount();
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// A null or empty name returns false without consulting any plugin.
        /// </summary>
        [ComVisible(true)]
        public bool IsMount(String mountType, String name)
        {
            bool retVal = false;

            Logger.LogUtil.Trace("Enter");

            if (!String.IsNullOrEmpty(name))
            {
                Logger.LogUtil.Debug("Params - name=" + name);
                MountService.Common.IMountPlugin plugin = null;
                if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
                {
                    retVal = plugin.IsMount(name);
                }
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        [ComVisible(true)]
        public bool IsMount()
        {
            Logger.LogUtil.Trace("Enter.");

            bool retVal = MountUtil.IsMount();

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }


        [ComVisible(true)]
        public bool Initialize(String mountType)
        {
            bool retVal = false;

            Logger.LogUtil.Trace("Enter");

            if (!PlugInManager.Instance.IsMountType(mountType))
            {
                Logger.LogUtil.Debug("MountType " + mountType + " cannot be found.");
                return retVal;
            }

            MountService.Common.IMountPlugin plugin = null;
            if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
            {
                retVal = plugin.Initialize();
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// mountPoints stays null when no plugin is found; otherwise MountUtil fills it from this
        /// plugin.
        /// </summary>
        [ComVisible(true)]
        public bool GetAllMountPoints(String mountType, out String mountPoints)
        {
            Logger.LogUtil.Trace("Enter");
            bool retVal = false;
            mountPoints = null;

            MountService.Common.IMountPlugin plugin = null;
            if (PlugInManager.Instance.GetAndInitPlugin(mountType, ref plugin))
            {
                retVal = MountUtil.GetAllMountPoints(plugin, out mountPoints);
            }

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        [ComVisible(true)]
        public bool GetAllMountPoints(out String mountPoints)
        {
            Logger.LogUtil.Trace("Enter");
            mountPoints = null;

            bool retVal = MountUtil.GetAllMountPoints(out mountPoints);

            Logger.LogUtil.Trace("Exit. Result=" + retVal);
            return retVal;
        }

        /// <summary>
        /// Returns false and leaves expireTime unchanged while no monitor thread exists. When set,
        /// the value is in UTC.
        /// </summary>
        [ComVisible(true)]
        public bool GetExpireTime(ref DateTime expireTime)
        {
            Logger.LogUtil.Trace("Enter");
            return MountManager.Instance.GetExpireTime(ref expireTime);
        }

        /// <summary>
        /// Always returns true, even when no monitor thread exists or a shorter timeout is ignored.
        /// timeOut goes straight to the monitor timer as milliseconds, without the clamping
        /// MountPath applies.
        /// </summary>
        [ComVisible(true)]
        public bool ExtendTimeout(uint timeOut)
        {
            Logger.LogUtil.Trace("Enter. TimeOut=" + timeOut);
            return MountManager.Instance.ExtendTimeout(timeOut);
        }
        #endregion

        #region COM event management

        /// <summary>
        /// Invoked by regasm during registration to write the local-server entries through
        /// COMHelper. Errors are logged and rethrown so that registration fails.
        /// </summary>
        [ComRegisterFunction]
        public static void Register(Type t)
        {
            try
            {
                COMHelper.Server.Helper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                Logger.LogUtil.Error(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Counterpart of Register for unregistration, with the same log-and-rethrow handling.
        /// </summary>
        [ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            try
            {
                COMHelper.Server.Helper.RegasmUnregisterLocalServer(t);
            }
            catch (Exception e)
            {
                Logger.LogUtil.Error(e.Message);
                throw e;
            }
        }
        #endregion

        #region IMountEventSource Members

        public event OnMountDel OnMount;

        public event OnDisMountDel OnDisMount;

        public event OnShutdownDel OnShutdown;

        [ComVisible(false)]
        public void SendMountEvent(String name)
        {
            Logger.LogUtil.Trace("Enter");

            Logger.LogUtil.Trace("Exit");
        }

        [ComVisible(false)]
        public void SendDisMountEvent(String name)
        {
            Logger.LogUtil.Trace("Enter");

            Logger.LogUtil.Trace("Exit");
        }

        [ComVisible(false)]
        public void SendShutdownEvent()
        {
            Logger.LogUtil.Trace("Enter");

            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Lets a COM client trigger all three events through FireTestEvents and observe them on
        /// its sink.
        /// </summary>
        [ComVisible(true)]
        public void TestEvent(String desc)
        {
            Logger.LogUtil.Trace("Enter");
            FireTestEvents();
            Logger.LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Raises each event once with a fixed name. The null checks skip any event that has no
        /// subscribers.
        /// </summary>
        [ComVisible(false)]
        public void FireTestEvents()
        {
            Logger.LogUtil.Trace("Enter");

            String name = "TestDb1";

            if (OnMount != null)
                OnMount(name);
            if (OnDisMount != null)
                OnDisMount(name);
            if (OnShutdown != null)
                OnShutdown();

            Logger.LogUtil.Trace("Exit");
        }

        #endregion
    } // class Mount
} // namespace MountService
