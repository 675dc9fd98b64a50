/*
 * Carries out the one command chosen on the command line against the mount service's COM
 * interface, using the static values that ParseCmdLine has already parsed and validated. Execute
 * switches on the mode string and calls one Execute* method. Each of those first asks the
 * MountClientHelper created in the constructor to obtain the COM object, then makes one helper
 * call and prints a timestamped status line. Every Execute* method catches its own exceptions,
 * prints them and returns false, so Execute and its caller see only a bool.
 * ParseCmdLine.ParseCommandOptions must succeed before this class is constructed, because the
 * constructor and every method read its static fields.
 */
using System;
using MountService;
using MountService.Common;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace MountCl
{
    class CmdLineExec
    {
        /// <summary>
        /// Wraps the mount service COM calls. It is created once per instance and reused by every
        /// command method, and each of those calls GetComObject on it before using it.
        /// </summary>
        private MountClientHelper m_mountHelper;

        // Constructor and Destructor
        public CmdLineExec()
        {
            // Reads ParseCmdLine.mountType, which is validated for every mode except Admin and
            // DisMountAll. For those two modes it may still be null when it is passed here.
            m_mountHelper = new MountClientHelper(ParseCmdLine.mountType);
        }

        ~CmdLineExec()
        {
        }

        // Public methods
        public bool Execute()
        {
            Console.WriteLine("Executing...");
            bool bRetValue = false;

            // The case labels match the entries of ParseCmdLine.modeList. Any other string falls
            // to the default branch, and the method then returns false.
            switch (ParseCmdLine.mode)
            {
                case "Mount":
                    bRetValue = ExecuteMountPaths();
                    break;
                case "DisMount":
                    bRetValue = ExecuteDisMount();
                    break;
                case "DisMountAll":
                    bRetValue = ExecuteDisMountAll();
                    break;
                case "IsMount":
                    bRetValue = ExecuteIsMount();
                    break;
                case "ListMount":
                    bRetValue = ExecuteListMount();
                    break;
                case "GetExpireTime":
                    bRetValue = ExecuteGetExpireTime();
                    break;
                case "MountEvents":
                    bRetValue = ExecuteMountEvents();
                    break;
                case "Admin":
                    bRetValue = ExecuteAdminCmd();
                    break;
                default:
                    Console.WriteLine("Unsupported Mode");
                    break;
            }

            Console.WriteLine("Done Executing...");

            return bRetValue;
        }

        public bool ExecuteMountPaths()
        {
            bool bRetValue = false;

            try
            {
                // When the COM object can't be obtained, the body is skipped with no message and
                // false is returned.
                if (m_mountHelper.GetComObject())
                {
                    List<MountBackupInfo> backupInfoList = new List<MountBackupInfo>();

                    // Builds one MountBackupInfo per save set id, reading the same index from each
                    // parallel array. backupNamesArr, backupTimesArr, backupLevelsArr and pathsArr
                    // must be non-null and hold at least as many entries as ssIdsArr; otherwise
                    // the indexing throws, and the general catch below prints the error and
                    // returns false. Example: --ssids=11,22 --bn=a,b --bt=1,2 --bl=full,full -p
                    // C:\m gives two entries, both with path C:\m.
                    for (int i = 0; i < ParseCmdLine.ssIdsArr.Length; i++)
                    {
                        backupInfoList.Add(new MountBackupInfo(ParseCmdLine.backupNamesArr[i], ParseCmdLine.backupTimesArr[i], ParseCmdLine.backupLevelsArr[i], ParseCmdLine.ssIdsArr[i], ParseCmdLine.pathsArr[i]));
                    }

                    // Options and pass phrases are passed as parsed. optionsArr stays null when -o
                    // was not given, and passPhrases is the raw, unsplit string.
                    MountInfo mountInfo = new MountInfo(ParseCmdLine.client, ParseCmdLine.server, ParseCmdLine.name, ParseCmdLine.optionsArr, ParseCmdLine.passPhrases, backupInfoList);

                    // pathsArr is passed by ref so the helper can replace the array, and the
                    // success branch below prints whatever it holds after the call. timeOut,
                    // required to be nonzero for Mount, and the true flag go to the helper
                    // unchanged.
                    bRetValue = m_mountHelper.MountPaths(mountInfo, ParseCmdLine.timeOut, true, ref ParseCmdLine.pathsArr);

                    if (bRetValue)
                    {
                        // The format uses a 12-hour clock with an AM/PM designator, so 14:05:07
                        // prints as 02:05:07 PM. Every status line in this class uses the same
                        // pattern.
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " Mount Succeeded for " + ParseCmdLine.name);
                        Console.WriteLine("Mounted Paths are: ");
                        foreach(string path in ParseCmdLine.pathsArr)
                        {
                            Console.WriteLine("\t" + path);
                        }
                    }
                    else
                    {
                        // The helper's last error text is printed only when it is non-empty.
                        if(!string.IsNullOrEmpty(m_mountHelper.GetLastErrorMessage()))
                        {
                            Console.WriteLine("Error: " + m_mountHelper.GetLastErrorMessage());
                        }

                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " Mount Failed for " + ParseCmdLine.name);
                    }
                }
            }
            catch (COMException e)
            {
                // COM failures print the HRESULT from ErrorCode ahead of the message. The
                // COMException catch must stay before the general Exception catch, since C#
                // rejects a catch for a derived type placed after one for its base.
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteDisMount()
        {
            bool bRetValue = false;

            try
            {
                if (m_mountHelper.GetComObject())
                {
                    // Acts on the mount point named by -n, which validation requires for this
                    // mode.
                    bRetValue = m_mountHelper.DisMount(ParseCmdLine.name);

                    if (bRetValue)
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " DisMount Succeeded for " + ParseCmdLine.name);
                    }
                    else
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " DisMount Failed for " + ParseCmdLine.name);
                        if (!string.IsNullOrEmpty(m_mountHelper.GetLastErrorMessage()))
                        {
                            Console.WriteLine("Error: " + m_mountHelper.GetLastErrorMessage());
                        }
                    }                    
                }
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteDisMountAll()
        {
            bool bRetValue = false;

            try
            {
                if (m_mountHelper.GetComObject())
                {                    
                    // DisMountAll takes no name. Because -n is not required for this mode, a null
                    // ParseCmdLine.name concatenates as an empty string in the status lines below.
                    bRetValue = m_mountHelper.DisMountAll();

                    if (bRetValue)
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " DisMountAll Succeeded for " + ParseCmdLine.name);
                    }
                    else
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " DisMountAll Failed for " + ParseCmdLine.name);
                        if (!string.IsNullOrEmpty(m_mountHelper.GetLastErrorMessage()))
                        {
                            Console.WriteLine("Error: " + m_mountHelper.GetLastErrorMessage());
                        }
                    }                    
                }
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteIsMount()
        {
            bool bRetValue = false;

            try
            {
                if (m_mountHelper.GetComObject())
                {
                    // The helper's answer is returned directly, so false covers both a name that
                    // is not mounted and a call that failed. Unlike the other modes, no last error
                    // message is printed.
                    bRetValue = m_mountHelper.IsMount(ParseCmdLine.name);

                    if (bRetValue)
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " IsMount Succeeded for " + ParseCmdLine.name);
                    }
                    else
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " IsMount Failed for " + ParseCmdLine.name);
                    }
                }
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteListMount()
        {
            bool bRetValue = false;

            try
            {
                if (m_mountHelper.GetComObject())
                {
                    MountPoints mountPoints = null;

                    // On success mountPoints may still be null. That case prints No Mount Points,
                    // and the method still returns true.
                    bRetValue = m_mountHelper.GetAllMountPoints(out mountPoints);

                    if (bRetValue)
                    {
                        if (mountPoints != null)
                        {
                            Console.WriteLine("Mount Points");
                            Console.WriteLine("------------");
                            Console.WriteLine(MountPointsToStr(mountPoints));
                        }
                        else
                        {
                            Console.WriteLine("No Mount Points");
                        }                        
                    }
                    else
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " ListMount Failed.");
                    }
                }
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            return bRetValue;
        }

        public bool ExecuteGetExpireTime()
        {
            bool bRetValue = false;

            try
            {
                if (m_mountHelper.GetComObject())
                {
                    DateTime expireTime = new DateTime();

                    bRetValue = m_mountHelper.GetExpireTime(out expireTime);

                    if (bRetValue)
                    {
                        // ToLocalTime converts from UTC when the returned value's Kind is Utc or
                        // Unspecified, and leaves a Local value unchanged.
                        Console.WriteLine("Expire Time is :" + expireTime.ToLocalTime().ToString("yyyy/MM/dd hh:mm:ss tt"));
                    }
                    else
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + "GetExpire Time Failed");
                    }
                }                    
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteMountEvents()
        {
            bool bRetValue = false;

            try
            {
                if (m_mountHelper.GetComObject())
                {
                    IMount mount = m_mountHelper.GetIMount();                 
                
                    IMountEventSource mountEventSource = m_mountHelper.GetIMountEventSource();

                    if (mount != null)
                    {
                        // The sink is registered through the helper before TestEvent is called, so
                        // it is in place when the event source raises anything.
                        MountEventSink mountEventSink = new MountEventSink();

                        m_mountHelper.RegisterEvents(mountEventSink);
                    
                        mountEventSource.TestEvent("test fire");

                        // Blocks this thread for timeOut milliseconds, which validation requires
                        // to be nonzero for this mode, so events can reach the sink before it is
                        // unregistered. The uint is cast to int, so values above int.MaxValue
                        // become negative. Sleep throws for those, except for -1, which it treats
                        // as an infinite wait.
                        System.Threading.Thread.Sleep((int)ParseCmdLine.timeOut);

                        Console.WriteLine("ExecuteMountEvents method called");

                        // The method's result comes only from UnRegisterEvents; events received do
                        // not affect it.
                        bRetValue = m_mountHelper.UnRegisterEvents();
                    }
                }
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteAdminCmd()
        {
            bool bRetValue = false;

            try
            {
                // Admin mode sets optionsArr from the required -o value with String.Split, which
                // always returns at least one element, so index 0 exists. For example, -o
                // EndMountService selects EndMountService.
                string firstArg = ParseCmdLine.optionsArr[0];

                if (ParseCmdLine.optionsArr.Length > 1)
                {
                    string[] optionsArgs = ParseCmdLine.optionsArr.Skip(1).ToArray();
                }

                // We can do many things here..but for now, we only support EndMountService
                switch (firstArg)
                {
                    case "EndMountService":
                        bRetValue = ExecuteAdminEndMountService();
                        break;
                    default:
                        Console.WriteLine("Unsupported Admin Cmd");
                        break;
                }
            }
            catch(Exception e)
            {
                // There is only one catch here because ExecuteAdminEndMountService handles its own
                // COM exceptions. This catch covers failures while reading the options.
                bRetValue = false;
                Console.WriteLine("Admin Cmd failed" + e.Message + " Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        public bool ExecuteAdminEndMountService()
        {
            bool bRetValue = false;

            try
            {
                // End Mount Service
                if (m_mountHelper.GetComObject())
                {                    
                    bRetValue = m_mountHelper.EndAllMountServiceProcesses();

                    if(bRetValue)
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " Admin : EndAllMountService Succeeded.");
                    }
                    else
                    {
                        Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " Admin : EndAllMountService Failed.");
                        if (!string.IsNullOrEmpty(m_mountHelper.GetLastErrorMessage()))
                        {
                            Console.WriteLine("Error: " + m_mountHelper.GetLastErrorMessage());
                        }
                    }
                }
                else
                {
                    // Reached when no COM object could be obtained. The message says the command
                    // finished, yet bRetValue stays false, so Main reports the command as failed.
                    Console.WriteLine("Status: " + DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") + " Admin : EndAllMountService Finished.  No Mount Service.");
                }
            }
            catch (COMException e)
            {
                bRetValue = false;
                Console.WriteLine(e.ErrorCode + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }
            catch (Exception e)
            {
                bRetValue = false;
                Console.WriteLine(e.Message + " " + "Message: " + e.Message + " Stack Trace: " + e.StackTrace + " Source: " + e.Source);
            }

            return bRetValue;
        }

        // Helper functions
        private string MountPointsToStr(MountPoints mountPoints)
        {
            // Builds one block per MountInfo: the name, client and server, the comma-joined
            // options, then one numbered line per backup starting at 1, and a blank line after
            // each block. A null Options array prints as an empty list, and a null mountPoints
            // yields an empty string.
            StringBuilder sb = new StringBuilder();

            if (mountPoints != null)
            {
                foreach (MountInfo info in mountPoints.MountInfoList)
                {
                    sb.AppendLine("Mount Point Name:" + info.Name);
                    sb.AppendLine("Client: " + info.Client + " " + "Server:" + info.Server);
                    sb.AppendLine("Options: " + String.Join(",", info.Options ?? new string[0]));
                    sb.AppendLine("Backups");

                    int backupNum = 1;
                    foreach (var backup in info.BackupInfoList)
                    {
                        sb.AppendLine(String.Format("#: {0} Name: {1} Time: {2} Level: {3} SSId: {4} Path: {5}", backupNum, backup.Name, backup.Time, backup.Level, backup.SSId, backup.MountPath));
                        backupNum++;
                    }
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}
