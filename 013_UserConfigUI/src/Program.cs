/*
 * Starts the configuration tool as a single, elevated instance. A named mutex lets only the first
 * process go on. A later process broadcasts the registered show message and exits. If the process
 * is not an administrator, it relaunches itself through the runas verb with a RunAsAdmin argument.
 * A relaunch that is still not elevated shows an error instead of trying again, which stops an
 * endless relaunch loop. Only an elevated process opens FormStart.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;


namespace UserConfigUI
{
    using RENRILIO.Harmony.UserConfig;

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool startNewInstance = true;
            Mutex oSingleMutex;
            // The mutex is requested as initially owned, so startNewInstance is true only for the
            // process that created it. WaitOne on a mutex it already holds returns at once.
            oSingleMutex = new Mutex(true, "RalsaFenUserConfigTool", out startNewInstance);
            if (startNewInstance && oSingleMutex.WaitOne())
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                try
                {
                    WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                    bool isElevated = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    if (isElevated)
                    {
                        Application.Run(new FormStart());
                    }
                    else
                    {
                        string[] args = Environment.GetCommandLineArgs();
                        // args[0] is the program path, so args[1] is the first real argument. It
                        // is present only after a relaunch from this code.
                        if (args.Length > 1 && String.Equals("RunAsAdmin", args[1], 
                            StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show(Properties.Resources.ErrorNeedAdmin, 
                                String.Format(Properties.Resources.AppTitle, 
                                RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
                            return;
                        }
                        else
                        {
                            ProcessStartInfo info = new ProcessStartInfo();
                            info.Verb = "runas";
                            info.FileName = Assembly.GetExecutingAssembly().CodeBase;
                            info.Arguments = "RunAsAdmin";
                            try
                            {
                                // If the user declines the elevation prompt, Process.Start throws,
                                // and the catch shows the elevation error.
                                Process.Start(info);
                            }
                            catch
                            {
                                MessageBox.Show(Properties.Resources.ErrorUnableToElevate, String.Format(Properties.Resources.AppTitle,
                                RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
                            }
                        }
                    }
                }
                finally
                {
                    // This runs on every exit path, including the early return, so the mutex is
                    // freed for a later instance.
                    oSingleMutex.ReleaseMutex();
                    oSingleMutex.Close();
                }
            }
            else
            {
                // Any window watching for WM_SHOWME gets the broadcast. This process never owned
                // the mutex, so it only closes its handle.
                NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME,
                    IntPtr.Zero, IntPtr.Zero);
                oSingleMutex.Close();
            }
        }
    }
}
