using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RENRILIO.RalsaFen.BBBMountServicePlugIn;
using Logger;
using MountService.Common;

/**
 * Mount plugin for block based backup (BBB) volumes.
 *
 * The plugin framework expects operations for mount, dismount and dismount all.
 */
namespace RENRILIO.RalsaFen.BBBMountServicePlugIn
{
    public class BBBMountPlugin : BaseMountPlugin
    {
        private const string MountType = "BBB";
        private const string MountDescType = "Block Based";
        private readonly object mMountLock = new object();
        public BBBMountPlugin(string plugInName) : base(plugInName, MountType, MountDescType)
        {
        }

        public override bool MountPaths(MountInfo info, ref string[] mountPaths)
        {
            bool ret = false;
            IntPtr ptrMountPath = IntPtr.Zero;
            IntPtr ptrMountOpaque = IntPtr.Zero;
            IntPtr msgPtr = IntPtr.Zero;

            LogUtil.Trace("Enter");
            ClearLastError();
            // the result of mount operation, array of path to points, can remain null or empty arrays
            mountPaths = new string[info.BackupInfoList.Count];

            // list of successfully completed backup mount infopoints
            List<MountBackupInfo> backupMntList = new List<MountBackupInfo>();

            lock (mMountLock)
            {
                try
                {
                    if (!IsMount(info.Name))
                    {
                        for (int pathCount = 0; pathCount < info.BackupInfoList.Count; pathCount++)
                        {
                            // specify options as null or a string[] with "option_name", "option_value" as a pair of values

                            var optionsLen = info.Options == null ? 0 : info.Options.Length;
                            msgPtr = NativeBBBMethod.bbbglr_mount(
                                            info.Server, info.Client, info.BackupInfoList[pathCount].SSId, true,
                                            info.Options, optionsLen, out ptrMountPath, ref ptrMountOpaque);
                            // no error message means the mount worked
                            // we remember the mount information (path and our opaque data) for 
                            // the dismount operation.  
                            if (msgPtr == IntPtr.Zero)
                            {
                                LogUtil.Debug("BBBMountPlugin.MountPath - bbbglr_mount (no error)");
                                mountPaths[pathCount] = Marshal.PtrToStringUni(ptrMountPath);
                                Marshal.FreeCoTaskMem(ptrMountPath); // free temporary pointer data

                                MountBackupInfo backupX = info.BackupInfoList[pathCount];
                                backupMntList.Add(new MountBackupInfo(backupX.Name, backupX.Time, backupX.Level,
                                    backupX.SSId, mountPaths[pathCount],
                                    ptrMountOpaque // capture the mount opaque data we need to dismount
                                    ));

                                LogUtil.Debug("BBBMountPlugin.MountPath - Mount point added");
                            }
                            else // handle error
                            {
                                LogUtil.Debug("BBBMountPlugin.MountPath - bbbglr_mount (error, mount failed)");

                                LastError = Marshal.PtrToStringUni(msgPtr);
                                NativeBBBMethod.FreeMsgPointer(msgPtr); // release temporary memory used for message
                                var msgX = "BBBMountPlugin: Failed to mount BBB volume for client=" +
                                           info.Client +
                                           ", server=" + info.Server + ", name=" + info.Name +
                                           ", ssId=" + info.BackupInfoList[pathCount].SSId;
                                LogUtil.Error(msgX);
                                break; // break out of loop
                            }
                        } // end for


                        if (backupMntList.Count > 0) // at least one mount operation worked
                        {
                            var mountInfo = new MountInfo(info.Client, info.Server, info.Name, info.Options,
                                info.PassPhrases, backupMntList);
                            mountInfo.SetTypeInfo(MountType, MountDescType);

                            ret = mountPointsDic.TryAdd(mountInfo.Name, mountInfo);
                            if (ret)
                            {
                                LogUtil.Debug("BBBMountPlugin.MountPath - Mount point added");
                            }
                            else
                            {
                                LastError = "Failed to add mount point";
                                LogUtil.Error("BBBMountPlugin.MountPath - Failed to add mount point");
                            }
                        }
                        else
                        {
                            LastError = "No Mount points added: " + LastError;
                            LogUtil.Debug("BBBMountPlugin.MountPath - No Mount points added");
                        }
                    }
                    else
                    {
                        LastError = "Mount point already exists.  Nothing to add";
                        LogUtil.Info("BBBMountPlugin.MountPath - Mount point already exists.  Nothing to add");
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                    ret = false;
                }
            }

            LogUtil.Trace($"Exit, Result={ret}");
            return ret;
        }

        /**
         * DisMount the BBB volumes registered under the specified name,
         * using the opaque data captured at mount time.
         */

        public override bool DisMount(string name)
        {
            bool ret = false;

            LogUtil.Trace("Enter");
            ClearLastError();

            lock (mMountLock)
            {
                try
                {
                    // find the volume to dismount
                    if (mountPointsDic.ContainsKey(name))
                    {
                        // get the opaque info for dismounting
                        var info = mountPointsDic[name];

                        bool setRet = false;
                        foreach (var iPtr in info.getMountObjArr())
                        {
                            IntPtr messagePtr = IntPtr.Zero;

                            // dismount the volume using it's opaque data
                            messagePtr = NativeBBBMethod.bbbglr_unmount(iPtr);
                            if (messagePtr == IntPtr.Zero)
                            {
                                setRet = true;
                            }
                            else
                            {
                                LogUtil.Debug("BBBMountPlugin.DisMount - bbbglr_dismount(error, dismountfailed)");
                                NativeBBBMethod.FreeMsgPointer(messagePtr);
                                var msgX = "BBBMountPlugin: Failed to dismountBBB volume for client=" + info.Client +
                                           ", server=" + info.Server + ", name=" + info.Name +
                                           ", ssIds=" + string.Join(",", info.getSsidArr()) +
                                           " , mountPaths=" + string.Join(",", info.getMountPathArr());
                                LogUtil.Error(msgX);
                            }
                        }

                        if (setRet)
                        {
                            ret = mountPointsDic.TryRemove(name, out info);
                            LogUtil.Debug("BBBMountPlugin.DisMount - Mount points removed");
                        }
                    }
                    else
                    {
                        LogUtil.Debug(
                            "BBBMountPlugin.DisMount - Mount point does not exist. Nothing to dismount");
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                    ret = false;
                }
            }

            LogUtil.Trace($"Exit, Result={ret}");
            return ret;
        }


        public override bool DisMountAll()
        {
            bool ret = false;

            LogUtil.Trace("Enter");
            IntPtr messagePtr = IntPtr.Zero;

            lock (mMountLock)
            {
                try
                {
                    foreach (var volumeItem in mountPointsDic)
                    {
                        foreach (var iPtr in volumeItem.Value.getMountObjArr())
                        {
                            messagePtr = NativeBBBMethod.bbbglr_unmount(iPtr);
                            if (messagePtr != IntPtr.Zero)
                            {
                                NativeBBBMethod.FreeMsgPointer(messagePtr);
                            }
                        }
                    }

                    mountPointsDic.Clear();
                    ret = true;
                }
                catch (Exception e)
                {
                    LogUtil.Error(e);
                    ret = false;
                }
            }

            LogUtil.Trace($"Exit, Result={ret}");
            return ret;
        }
    }


    /*
    * Plugin AppModule framework definition, the single point of entry
    * through which the mount service creates this plugin.
    */

    public class BBBPluginAppModule : BaseAppModule
    {
        public BBBPluginAppModule() : base(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)
        {
        }

        // the AppModule framework operation to return our actual class instance
        // any class instance is valid as long as it implements the plugin interface
        public override IPluginInfo GetPluginInfo()
        {
            return new BBBMountPlugin(Name);
        }

        // the AppModule framework operation to see if the module can 
        // be loaded.  The current implementation is to ALWAYS load the 
        // module.
        public override bool IsLoadable()
        {
            return true;
        }
    }
}
