/*
 * Starts the breadcrumb tool as a single instance per named mutex. If a marker file exists in a
 * tmp folder beside the executable's directory, Main instead shows a warning window for five
 * seconds and exits. Otherwise the first instance must run as Administrator. It then asks Helper
 * whether discovery is already in progress and only then runs BreadCrumbGeneratorForm. A later
 * launch finds the running instance's main window, restores it if minimized, and brings it to the
 * front.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;


namespace BreadCrumbGenerator
{
    static class Program
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int IsIconic(IntPtr hWnd);

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main()
        {
            string curExeDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Cuts the last folder off the executable's directory, e.g. C:\A\B\bin becomes C:\A\B,
            // so the marker is looked for in C:\A\B\tmp.
            curExeDirectory = curExeDirectory.Substring(0, curExeDirectory.LastIndexOf(Path.DirectorySeparatorChar));
            string value = Path.Combine(curExeDirectory, "tmp", "7FFEFD30_C062_4803_BFE7_8A52A9BC4442");
            if (File.Exists(value))
            {
                Form Main = new Form();
                string message = "Unable to run the Microsoft application agent because maintenance mode is enabled for ongoing PowerProtect Data Manager push upgrade operation. The application will automatically exit in a few seconds.";
                Font drawFont = new System.Drawing.Font("Calibri (Body)", 12);

                Rectangle screenRect = Screen.PrimaryScreen.WorkingArea;
                int screenHeight = screenRect.Y;
                System.Drawing.Size size = TextRenderer.MeasureText(message, drawFont);
                int estimatedWidth = Math.Min(size.Width, screenHeight);
                estimatedWidth = Math.Max(estimatedWidth, 400);

                // Measures the word-wrapped text at the chosen width and caps the height at 64
                // pixels; the form then adds 60 pixels of margin in each direction.
                int estimatedHeight = Math.Min(64, TextRenderer.MeasureText(message, drawFont, new System.Drawing.Size(estimatedWidth, 0),TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak).Height);

                Main.Text = "Microsoft Application Agent";
                Main.StartPosition = FormStartPosition.CenterScreen;
                Main.ClientSize = new Size(estimatedWidth + 60, estimatedHeight + 60);
                Main.FormBorderStyle = FormBorderStyle.Fixed3D;

                // A flat button with no border is used as a label, so the warning icon is laid out
                // before the centred text.
                Button labelpopUpMessage = new Button();
                Icon myIcon = new Icon(SystemIcons.Warning, 40, 40);
                labelpopUpMessage.Image = myIcon.ToBitmap();
                labelpopUpMessage.FlatStyle = FlatStyle.Flat;
                labelpopUpMessage.FlatAppearance.BorderSize = 0;
                labelpopUpMessage.TextImageRelation = TextImageRelation.ImageBeforeText;
                labelpopUpMessage.Text = message;
                labelpopUpMessage.Font = drawFont;
                labelpopUpMessage.AutoSize = false;
                labelpopUpMessage.TextAlign = ContentAlignment.MiddleCenter;
                labelpopUpMessage.Size = new Size(Main.ClientSize.Width - 8, Main.ClientSize.Height - 8);
                Main.Controls.Add(labelpopUpMessage);
                // There is no message loop here. Refresh paints the form synchronously (DoEvents lets
                // Mono map and paint it) before the thread blocks for 5 seconds, and the process then
                // exits without opening the main window.
                Main.Show();
                Main.Refresh();
                Application.DoEvents();
                System.Threading.Thread.Sleep(5000);
                Main.Close();
                return;
            }
            bool createdNew;
            // createdNew is true only when no other process already holds this name. The mutex
            // lives until the finally block, which runs after Application.Run returns, so later
            // launches take the else branch for as long as the form is open.
            Mutex mutex = new Mutex(true, "BreadCrumbGeneratorTool", out createdNew);
            try
            {
                if (createdNew)
                {
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    // A non-administrator sees the error box and the process ends before any
                    // registry check.
                    bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    if (!hasAdministrativeRight)
                    {
                        MessageBox.Show(Properties.Resources.ErrorNeedAdmin, Properties.Resources.strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    //Entry point to check if discovery is in Progress.
                
                    Logger logger = new Logger();
                    // True only when the stored status is 1; a missing key or value, or a read
                    // error, lets the form open.
                    if(Helper.IsDiscoveryInProgress(logger))
                    {
                        MessageBox.Show(Properties.Resources.Breadcrumb_Discvr_InProgress, Properties.Resources.strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new BreadCrumbGeneratorForm(logger));
                }
                else
                {
                    IntPtr hWnd = IntPtr.Zero;
                    Process proc = Process.GetCurrentProcess();
                    Process[] processes = Process.GetProcessesByName(proc.ProcessName);

                    // Matches other processes with the same name and the same executable path, and
                    // takes the first one that has a main window.
                    foreach (Process p in processes)
                        if ((p.Id != proc.Id) && (p.MainModule.FileName == proc.MainModule.FileName))
                            if (p.MainWindowHandle != IntPtr.Zero)
                            {
                                hWnd = p.MainWindowHandle;
                                break;
                            }

                    // When no matching process has a main window, the user is only told the tool
                    // is already running.
                    if (hWnd == IntPtr.Zero)
                    {
                        MessageBox.Show(Properties.Resources.AlreadyRunning, Properties.Resources.strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    // IsIconic returns nonzero for a minimized window; SW_RESTORE brings it back
                    // before it is made the foreground window.
                    if (1 == IsIconic(hWnd))
                        ShowWindow(hWnd, 9 /*SW_RESTORE*/);

                    SetForegroundWindow(hWnd);
                }
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns after the
                // error boxes.
                if (mutex != null)
                    mutex.Dispose();
            }
        }
    }
}
