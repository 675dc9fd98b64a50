/*
 * Wraps a MountClientHelper COM client to mount, dismount and query the mount state of savesets
 * for VDI restores. Each instance creates its own helper with the mount type read from resources,
 * and the finalizer releases the COM object. MountVDIComponent must obtain the COM object before
 * it mounts. DismountVDIComponent works only on a COM object that already exists and releases it
 * after a successful dismount, so the expected order on one instance is a mount followed by a
 * dismount.
 */
using System;
using MountService.Common;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    internal class TableRestoreMount
    {
        private static string sMountType = Properties.Resources.Mount_Type;
        private MountClientHelper m_mountHelper = null;

        public TableRestoreMount()
        {
            m_mountHelper = new MountClientHelper(sMountType);
        }

        ~TableRestoreMount()
        {
            m_mountHelper.ReleaseComObject(false);
        }

        //The following methods have specifically been named to
        //distinguish VDI code from non-VDI code
        //
        //Mounts one or more components for a given saveset, VDI-style
        public bool MountVDIComponent(MountInfo mountInfo, uint timeout, bool isExternal, ref string[] mountPaths, ref string errMessage)
        {
            bool bMounted = false;
            errMessage = string.Empty;

            if (m_mountHelper.GetComObject())
            {
                bMounted = m_mountHelper.MountPaths(mountInfo, timeout, isExternal, ref mountPaths);
                // On failure the message is built in two parts: an "Error:" line with the helper's
                // last error, added only when there is one, then a fixed line naming MountPaths.
                if (!bMounted)
                {
                    if (!String.IsNullOrEmpty(m_mountHelper.GetLastErrorMessage()))
                    {
                        errMessage = "Error: " + m_mountHelper.GetLastErrorMessage() + "\r\n";
                    }
                    errMessage = errMessage + "Mount Service finished with failure from MountPaths.";
                }

            }
            else
            {
                errMessage = "Error: Cannot get COM object. Mount Service cannot be started.";
            }

            return bMounted;
        }

        //VDI-style dismount for a given savesetname
        public bool DismountVDIComponent(string name, ref string errMessage)
        {
            bool isDisMount = false;
            errMessage = string.Empty;

            try
            {
                // Returns true only when the saveset was mounted and the dismount succeeded. A
                // missing COM object or a saveset that is not mounted returns false with an
                // explanatory message rather than an error.
                if (m_mountHelper.IsComObject())
                {
                    isDisMount = m_mountHelper.IsMount(name);
                    if (isDisMount)
                    {
                        isDisMount = m_mountHelper.DisMount(name);
                        if (isDisMount)
                        {
                            m_mountHelper.ReleaseComObject(false);
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(m_mountHelper.GetLastErrorMessage()))
                            {
                                errMessage = "Error: " + m_mountHelper.GetLastErrorMessage() + "\r\n";
                            }
                            errMessage = errMessage + "Mount Service finished with failure from Dismount. \r\n";
                        }
                    }
                    else
                    {
                        errMessage = "MountPoint is not mounted, no need to do dismount. \r\n";
                    }
                }
                else
                {
                    errMessage = "No connection available, no need to do dismount. \r\n";
                }
            }
            catch (Exception ex)
            {
                // Any exception releases the COM object with the true flag and reports the full
                // exception text.
                m_mountHelper.ReleaseComObject(true);
                errMessage = "DisMount services finished with failure with exception error messages : " + ex.ToString();
            }

            return isDisMount;
        }

        //For a given savesetname, we check whether or not it's currently mounted
        public bool IsMountVDIComponent(string savesetname)
        {
            // Unlike the other methods, this goes straight to the helper without first checking
            // for a COM object.
            return m_mountHelper.IsMount(savesetname);   
        }
    }
}
