using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;

using Logger;

using COMHelper;

namespace MountService
{
    #region ObjectManagement
    /// <summary>
    /// Tracks live COM objects and CoLockObjectExternal locks, and posts WM_QUIT to the main
    /// thread's message loop once both reach zero.
    /// </summary>
    internal class LocalServer
    {
        /// <summary>
        /// Set true only after the message loop has exited. Once it is set, neither terminate
        /// method posts another WM_QUIT. It is volatile so COM worker threads see the change.
        /// </summary>
        protected static volatile bool mbQuit = false;

        private static object syncLock = new object();

	    private const int mGarbageCollectioninterval = 5000; // Garbage Collection runs every 5 seconds

        protected static uint mUiMainThreadId;

        protected static int miObjsInUse;       // Number of objectsin use

        protected static int miServerLocks;     // lock count for object

        public static uint MainThreadId
        {
            get { return mUiMainThreadId; }
        }

        public static int ObjectsCount
        {
            get { lock(syncLock) { return miObjsInUse; } }
        }

        public static int ServerLockCount
        {
            get { lock(syncLock) { return miServerLocks; } }
        }

        /// <summary>
        /// Returns the count after the increment, e.g. 0 becomes 1 and 1 is returned.
        /// </summary>
        public static int InterlockedIncrementObjectsCount()
        {
            LogUtil.Debug("LocalServer.InterlockedIncrementObjectsCount");
            return Interlocked.Increment(ref miObjsInUse);
        }

        public static int InterlockedDecrementObjectsCount()
        {
            LogUtil.Debug("LocalServer.InterlockedDecrementObjectsCount");
            // Returns the count after the decrement; a result of 0 means no objects remain in use.
            return Interlocked.Decrement(ref miObjsInUse);
        }

        public static int InterlockedIncrementServerLockCount()
        {
            LogUtil.Debug("LocalServer.InterlockedIncrementServerLockCount");
            return Interlocked.Increment(ref miServerLocks);
        }

        public static int InterlockedDecrementServerLockCount()
        {
            LogUtil.Debug("LocalServer.InterlockedDecrementServerLockCount");
            return Interlocked.Decrement(ref miServerLocks);
        }

        /// <summary>
        /// Posts to the thread id recorded in Main rather than the calling thread, so this works
        /// from any thread. Both message parameters are zero.
        /// </summary>
        private static void PostThreadQuit()
        {
            LogUtil.Trace("Enter");

            // Cause the message loop to exit.  You have to do this because
            // the main thread is sitting in a GetMessage loop.
            UIntPtr wParam = new UIntPtr(0);
            IntPtr lParam = new IntPtr(0);
	    LogUtil.Info("PostThreadMessage(WM_QUIT)");
            NativeWinMethod.PostThreadMessage(MainThreadId, NativeWinMethod.WM_QUIT, wParam, lParam);

            LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Quits only when both counts are zero and the loop has not already exited. With any
        /// object or lock outstanding this only logs and returns.
        /// </summary>
        public static void AttemptToTerminateServer()
        {
            LogUtil.Trace("Enter");

            lock (syncLock)
            {
                if (!mbQuit)
                {
                    LogUtil.Info("Attempting to Terminate Server");

                    // Both counts are read once here, and the decision below uses these values.
                    int iObjsInUse = ObjectsCount;
                    int iLocks = ServerLockCount;

                    LogUtil.Info("m_iObjsInUse=" + iObjsInUse + ", m_iServerLocks=" + iLocks);

                    // If nobody is using the server, and
                    // nobody has a lock on the server (meaning CoLockObjectExternal)
                    // we can post a WM_QUIT to the main thread.
                    if (iObjsInUse > 0 || iLocks > 0)
                    {
                        LogUtil.Info("There are still referenced objects or the server lock count is non-zero.");
                    }
                    else
                    {
                        LogUtil.Info("Post Thread Quit Message");
                        PostThreadQuit();
                    }
                }
            }

            LogUtil.Trace("Exit");
        }

        /// <summary>
        /// Posts WM_QUIT whatever the object and lock counts are; it is skipped only after the loop
        /// has ended.
        /// </summary>
        public static void TerminateServer()
        {
            LogUtil.Trace("Enter");

            lock (syncLock)
            {
                if (!mbQuit)
                {
                    LogUtil.Info("Post Thread Quit Message");
                    PostThreadQuit();
                }
            }

            LogUtil.Trace("Exit");
        }
        #endregion ObjectManagement

        #region RegistrationManagement
        /// <summary>
        /// Returns true only when there is no argument or the first one is "-embedding". Register,
        /// unregister and unknown arguments return false, so Main exits before loading plug-ins.
        /// Only the first argument is read, and matching is case-insensitive.
        /// </summary>
        protected static bool ProcessArguments(string[] args)
        {
            bool bRes = true;
            LogUtil.Trace("Enter");

            if (args.Length > 0)
            {
                RegistryKey subKey = null;
                RegistryKey subsubKey = null;

                switch (args[0].ToLower())
                {
                    case "-embedding":	// started as an out of process COM server
                        {
                            LogUtil.Info("Start as Out of Process COM server.");
                        }
                        break;

                    case "-register":
                    case "/register":
                        {
                            try
                            {
                                // The GUID comes from the same type and algorithm as ClassId in
                                // Main, so the registry key matches the class object that gets
                                // registered. "B" gives the braced form used under CLSID.
                                subKey = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + Marshal.GenerateGuidForType(typeof(Mount)).ToString("B"));
                                subsubKey = subKey.CreateSubKey("LocalServer32");
                                // The default value of LocalServer32 is the path COM launches on
                                // activation, passing -Embedding.
                                subsubKey.SetValue(null, Application.ExecutablePath);
                            }
                            catch (Exception e)
                            {
                                LogUtil.Error(e);
                            }
                            finally
                            {
                                // Keys are closed even when creation fails. Errors are only logged
                                // and the process still exits without running the server.
                                if (subKey != null) subKey.Close();
                                if (subsubKey != null) subsubKey.Close();
                            }
                        }
                        bRes = false; // Don't go further
                        break;

                    case "-unregister":
                    case "/unregister":
                        {
                            try
                            {
                                subKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + Marshal.GenerateGuidForType(typeof(Mount)).ToString("B"), true);
                                // If the CLSID key is absent, subKey is null; the exception from
                                // this call is caught and logged. Only LocalServer32 is removed,
                                // so the CLSID key stays.
                                subKey.DeleteSubKey("LocalServer32");
                            }
                            catch (Exception e)
                            {
                                LogUtil.Error(e);
                            }
                            finally
                            {
                                if (subKey != null) subKey.Close();
                                if (subsubKey != null) subsubKey.Close();
                            }
                        }
                        bRes = false; // Don't go further
                        break;

                    default:
                        {
                            LogUtil.Info("Unknown argument: " + args[0] + "\nValid are : -register, -unregister and -embedding");
                            bRes = false;
                        }
                        break;
                }
            }
            
            LogUtil.Trace("Exit");

            return bRes;
        }
        #endregion RegistrationManagement

        /// <summary>
        /// The main thread is an STA, so COM calls into its objects arrive as window messages and
        /// are serviced by the message loop below.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
			// Logging is set up before arguments are processed, so registration errors are logged
			// too.
			LogUtil.LogLevel = LogUtil.eLogLevel.MIN;
			LogUtil.TimeStampFileName = true;
			LogUtil.ParseRegistryAndEnv(true/*overwrite the file in mountHelper set the registry globally that it will writing to the Service log file*/, false);
			LogMsgUtil.Open();

            LogUtil.Info("Main - Begin");
            LogUtil.InitInfo();

            LogUtil.InfoEx("Processing Arguments");
            if (ProcessArguments(args) == false)
                return;

            // Plug-ins load before the class object is registered, so no client can create a Mount
            // object until they are present.
            if (!PlugInManager.Instance.LoadPlugIns())
            {
                LogUtil.Error("Main - Failed to Load Plugins");
                return;
            }

            // Count of Objects that are "in use".
            // If there are no objects activated and no reason to create
            // new ones, the main thread exits.
            miObjsInUse = 0;

            // Count of locks on object, for CoLockObjectExternal.
            // Even if there are no Client Objects, server can't close shop
            // if it is CoLockObjectExternal()
            miServerLocks = 0;

            // When the COM Runtime wants to deactivate us, it will do a
            // PostThreadMessage(mdwMainThreadId, WM_QUIT, 0, 0).
            // So we should remember that thread id and if the Messgae loop
            // gets a WM_QUIT meassage, it knows that the COM Runtime wants it
            // to exit.
            mUiMainThreadId = NativeWinMethod.GetCurrentThreadId();

            MountClassFactory oClassFactory = new MountClassFactory();

            // CLSCTX_LOCAL_SERVER
            // The class object will be launched in a separate process from the current process.
            // This value cannot be combined with any other CLSCTX values.
            oClassFactory.ClassContext = NativeWinMethod.CLSCTX_LOCAL_SERVER;

            // Class ID;  The System.Runtime.InteropServices.GeneratedGuidAttribute
            // attribute from the type to produce an GUID for the type using the same
            // algorithm as the CLR does.
            oClassFactory.ClassId = Marshal.GenerateGuidForType(typeof(Mount));

            LogUtil.Info("Main - ClassId=" + oClassFactory.ClassId);

            // MULTIPLEUSE lets one running process serve many clients. SUSPENDED hides the
            // registration from activation until ResumeClassObjects runs.
            oClassFactory.Flags = NativeWinMethod.REGCLS_MULTIPLEUSE | NativeWinMethod.REGCLS_SUSPENDED;

            // Register the class objects
            if (!oClassFactory.RegisterClassObject())
            {
                LogUtil.Error("Main - Failed to Register Class Object");
                return;
            }

            if (!ClassFactoryBase.ResumeClassObjects())
            {
                LogUtil.Error("Main - Failed to Resume Class Object");
                return;
            }

            // Start up garbage collection thread
            Common.GarbageCollection oGarbageCollector = new Common.GarbageCollection(mGarbageCollectioninterval);

            // The thread is not marked as background, so Main stops it and waits for it after the
            // loop.
            Thread gcThread = new Thread(new ThreadStart(oGarbageCollector.GCWatch));
            gcThread.Name = "Mount Service GC Thread";
            gcThread.Start();

            LogUtil.Info("Main - Going into Message Loop");

            // Run a Standard message loop until WM_QUIT
            NativeWinMethod.MSG oMsg;
            // GetMessage returns false on WM_QUIT. A null window handle and a 0,0 filter take
            // every message for this thread, including posted thread messages.
            while (NativeWinMethod.GetMessage(out oMsg, (IntPtr)0, 0, 0))
            {
                NativeWinMethod.TranslateMessage(ref oMsg);
                NativeWinMethod.DispatchMessage(ref oMsg);
            }

            // Set before revoking the class object, so any later terminate call does not post a
            // second WM_QUIT.
            mbQuit = true;

            LogUtil.Info("Main - Exited out of Message Loop");

            // Revoke the registration of our driver object.
            oClassFactory.RevokeClassObject();
            LogUtil.Info("Main - ClassFactory Revoked");

            // Stop the garbage collection thread
            oGarbageCollector.StopThread();
            // The thread must have finished before GCFinalize runs.
            oGarbageCollector.WaitForThreadToStop();
            LogUtil.Info("Main - GarbageCollector thread stopped.");

            oGarbageCollector.GCFinalize();
            LogUtil.Info("Main - GarbageCollector Finalized.");

            LogUtil.Info("Main - Closing the LogUtil and Exiting Application.");

            LogUtil.Info("Main - END");
            // Nothing can be logged after this point.
            LogMsgUtil.Close();

            // Application.MessageLoop reflects only a loop started by Application.Run on this
            // thread, and the loop above is native. Environment.Exit(0) ends the process even if
            // foreground threads remain.
            if (Application.MessageLoop)
            {
                // WinForms app
                Application.Exit();
            }
            else
            {
                // Console app
                System.Environment.Exit(0);
            }
        }
    }
}
