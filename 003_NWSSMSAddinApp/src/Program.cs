using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.DDBMA;
using NWSSMSAddinApp.ProtectPoint;

namespace NWSSMSAddinApp
{
    /// <summary>
    /// The program's launch settings: the mode it was started in and the caption of its message boxes.
    /// </summary>
    internal static class Program
    {
        public static AppMode LaunchAppMode = AppMode.DD;

        public static string MessageBoxCaption
        {
            get { return Properties.Resources.DDBMA_MessageBoxCaption; }
        }

        /// <summary>
        /// Starts the window of the mode named by the first argument (DD, ProtectPoint or VM, as
        /// the add-in passes it; DD when none is given).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                LaunchAppMode = (AppMode)Enum.Parse(typeof(AppMode), args[0], true);

            Application.EnableVisualStyles();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Utilities.UIContext = SynchronizationContext.Current;

            BasePluginMainForm form = new BasePluginMainForm { Text = MessageBoxCaption, Tabs = CreateTabs() };
            Application.Run(form);
        }

        internal static List<Tab> CreateTabs()
        {
            if (LaunchAppMode == AppMode.DD)
            {
                return new List<Tab>
                {
                    new Tab { name = Properties.Resources.BackupTab, TabControl = new DDBackupFormUserControl() },
                    new Tab { name = Properties.Resources.DatabaseRestoreTab, TabControl = new DDRestoreFormUserControl() },
                    new Tab { name = Properties.Resources.TableRestoreTab, TabControl = new DDTableRestoreFormUserControl() },
                };
            }
            List<Tab> tabs = new List<Tab>
            {
                new Tab { name = Properties.Resources.BackupTab, TabControl = new PPBackupFormUserControl() },
                new Tab { name = Properties.Resources.DatabaseRestoreTab, TabControl = new PPRestoreFormUserControl() },
            };
            // The volume and table restore tabs are the snapshot mode's; VM mode's third tab is instant access.
            if (LaunchAppMode == AppMode.ProtectPoint)
            {
                tabs.Add(new Tab { name = Properties.Resources.VolumeRestoreTab, TabControl = new PPVolumeRestoreFormUserControl() });
                tabs.Add(new Tab { name = Properties.Resources.TableRestoreTab, TabControl = new DDTableRestoreFormUserControl() });
            }
            else
                tabs.Add(new Tab { name = Properties.Resources.InstantAccessTab, TabControl = new PPInstantAccessFormUserControl() });
            return tabs;
        }
    }
}
