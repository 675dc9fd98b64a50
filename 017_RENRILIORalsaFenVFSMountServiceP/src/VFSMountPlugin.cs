/*
 * Mount-service plugin that turns mount and dismount requests into calls on one shared VFSHelper
 * and records each successful mount by name in mountPointsDic. Each operation holds mMountLock
 * around both the helper call and the dictionary update, so the helper state and the dictionary
 * change together. Initialize must succeed before any mount, because the helper will not create a
 * disk until its Init has run. Results come back as a bool and, for mount and single dismount,
 * mostly through base.LastError.
 */
namespace RENRILIO.RalsaFen.VFSMountServicePlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Logger;
    using MountService.Common;

    public class VFSMountPlugin : BaseMountPlugin
    {
        private readonly object mMountLock = new object();
        /// <summary>
        /// Type name passed to the base class and stamped on each stored MountInfo.
        /// </summary>
        private const string MountType = "VFS";
        private const string MountDescType = "Virtual File System";

        /// <summary>
        /// Static, so every VFSMountPlugin instance shares this one helper and its single-disk
        /// state, while mMountLock belongs to each instance.
        /// </summary>
        private static VFSHelper vfsHelper= new VFSHelper();

        /// <summary>
        /// Constructor for the plugin
        /// </summary>
        /// <param name="plugInName">Plugin Name</param>
        public VFSMountPlugin(string plugInName) : base(plugInName, MountType, MountDescType) { }


        /// <summary>
        /// Mounts a Virtual Media according to the MountInfo passed in
        /// </summary>
        /// <param name="info">Mount Information such as paths to mount to</param>
        /// <param name="mountPaths">Receives the paths the backups were mounted to</param>
        /// <returns>True if sucessful</returns>
        public override bool MountPaths(MountInfo info, ref string[] mountPaths)
        {
            bool bSuccess = false;

            LogUtil.Trace("Enter");
            base.ClearLastError();
            // Allocated before the lock with one slot per backup, so the caller gets an array of
            // that size even when mounting fails, with every entry left null.
            mountPaths = new string[info.BackupInfoList.Count];

            bool bLocked = false;

            try
            {
                // This overload sets bLocked only once the lock is held, so the finally exits the
                // monitor only if it was actually entered.
                Monitor.Enter(mMountLock, ref bLocked);

                if (!IsMount(info.Name))
                {
                    if (vfsHelper != null)
                    {
                        // Every backup in the request goes to the helper in one call, and all of
                        // them become one virtual disk.
                        if (vfsHelper.CreateVirtualDisk(info.Server, info.Client, info.getSsidArr(), info.Options, info.getPassPhrasesArr(),info.getMountPathArr()))
                        {
                            LogUtil.Debug("Successfully created virtual disk");

                            // The path is read back from the COM object rather than taken from the
                            // request.
                            string sMountPath = vfsHelper.GetMountPath();

                            //Since the recoves multies are all mounted to the same path we set each entry in the array to the same value.
                            for (int i = 0; i < mountPaths.Length; i++)
                            {
                                mountPaths[i] = sMountPath;
                            }
                            // The stored MountInfo carries the resolved mount paths in place of
                            // the requested ones.
                            MountInfo mountInfo = new MountInfo(info.Client, info.Server, info.Name, info.Options, info.PassPhrases,
                                                                info.getBackupNamesArr(), info.getBackupTimesArr(), info.getBackupLevelsArr(), info.getSsidArr(), mountPaths);
                            mountInfo.SetTypeInfo(MountType, MountDescType);
                            // bSuccess follows the dictionary insert, so a name that cannot be
                            // added gives false even though the disk was created.
                            bSuccess = mountPointsDic.TryAdd(info.Name, mountInfo);
                            if (bSuccess)
                            {
                                LogUtil.Debug("VFSMountPlugin.MountPath - Mount point added");
                            }
                            else
                            {
                                LogUtil.Error("VFSMountPlugin.MountPath - Failed to add mount point");
                            }
                        }
                        else
                        {
                            // Copies the COM error text the helper captured in its LastError.
                            base.LastError = vfsHelper.LastError;
                            LogUtil.Debug("VFSMountPlugin.MountPath - CreateVirtualDisk failed");
                        }
                    }
                    else
                    {
                        LogUtil.Debug("VFSMountPlugin.MountPath - Vfs helper does not exist");
                    }
                }
                else
                {
                    base.LastError = "Mount point already exists.  Nothing to Add";
                    LogUtil.Info("VFSMountPlugin.MountPath - " + base.LastError);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                // Exceptions that escape the helper, such as its index into an empty mount path
                // array, surface here as their message.
                base.LastError = ex.Message;
                bSuccess = false;
            }
            finally
            {
                if (bLocked)
                {
                    Monitor.Exit(mMountLock);
                }
            }

            LogUtil.Trace("Exit, Result=" + bSuccess);
            return bSuccess;
        }

        /// <summary>
        /// Dismounts a currently mounted Virtual Media
        /// </summary>
        /// <param name="name">Name of mount to be dismounted</param>
        /// <returns>True if sucessful</returns>
        public override bool DisMount(string name)
        {
            bool bSuccess = false;
            LogUtil.Trace("Enter");
            base.ClearLastError();

            bool bLocked = false;
            try
            {
                Monitor.Enter(mMountLock, ref bLocked);
                // Remove the job from our dictionary
                if (mountPointsDic.ContainsKey(name))
                {
                    // The entry is removed only after the helper reports its disk deleted; the
                    // helper holds a single disk, so no name is passed to it.
                    if (vfsHelper.DeleteVirtualDisk())
                    {
                        MountInfo mountInfo;
                        bSuccess = mountPointsDic.TryRemove(name, out mountInfo);
                        LogUtil.Debug("VFSMountPlugin.DisMount - Mount point removed");
                    }
                    else
                    {
                        base.LastError = vfsHelper.LastError;
                        LogUtil.Debug("VFSMountPlugin.DisMount - Mount point failed to remove");
                    }
                }
                else
                {
                    base.LastError = "Mount point does not exist. Nothing to Dismount";
                    LogUtil.Debug("VFSMountPlugin.DisMount - Mount point does not exist. Nothing to dismount");
                }
            }
            catch (Exception ex)
            {
                // Unlike MountPaths, an exception here does not set LastError.
                LogUtil.Error(ex);
                bSuccess = false;
            }
            finally
            {
                if (bLocked)
                {
                    Monitor.Exit(mMountLock);
                }
            }

            LogUtil.Trace("Exit, Result=" + bSuccess);
            return bSuccess;
        }

        /// <summary>
        /// Dismounts all currently mounted Virtual Media done by the plugin
        /// </summary>
        /// <returns>True if sucessful</returns>
        public override bool DisMountAll()
        {
            // LastError is neither cleared nor set by this method.
            bool bSuccess = false;
            LogUtil.Trace("Enter");

            bool bLocked = false;
            try
            {
                Monitor.Enter(mMountLock, ref bLocked);
                // Remove the job from our dictionary
                foreach (KeyValuePair<string, MountInfo> pair in mountPointsDic)
                {
                    // The first pass deletes the helper's single disk; later passes find no disk
                    // and return true at once.
                    if (vfsHelper.DeleteVirtualDisk())
                    {
                        MountInfo mountInfo;
                        bSuccess = mountPointsDic.TryRemove(pair.Key, out mountInfo);
                        LogUtil.Debug("VFSMountPlugin.DisMount - Mount point removed");
                    }
                    else
                    {
                        LogUtil.Debug("VFSMountPlugin.DisMount - Mount point failed to remove");
                    }

                }
                // Clear runs after the loop, so the dictionary ends empty whatever each deletion
                // returned, and the method reports true even when nothing was mounted.
                mountPointsDic.Clear();
                bSuccess = true;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                bSuccess = false;
            }
            finally
            {
                if (bLocked)
                {
                    Monitor.Exit(mMountLock);
                }
            }

            LogUtil.Trace("Exit, Result=" + bSuccess);
            return bSuccess;
        }

        /// <summary>
        /// Called once to initialize the mount plugin. 
        /// </summary>
        /// <returns>True if sucessful</returns>
        public override bool Initialize()
        {
            bool bLocked;

            // Once IsInitialized is true, later calls return it without taking the lock or calling
            // the helper again.
            if (!IsInitialized)
            {
                bLocked = false;
                try
                {
                    Monitor.Enter(mMountLock, ref bLocked);
                    // Call the VFS Initialize Function
                    IsInitialized = vfsHelper.Init();

                }
                finally
                {
                    if (bLocked)
                    {
                        Monitor.Exit(mMountLock);
                    }
                }
            }
            return IsInitialized;
        }

    }
}
