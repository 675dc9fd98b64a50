/*
 * Builds and removes the add-in's toolbar and menu inside the host. A lazily created single
 * instance keeps the Connect object, adds a top-docked toolbar and a popup menu placed just after
 * Tools on the menu bar, and puts one backup command on both. Which command is created depends on
 * two flags read from one HKLM key: the VMDirect flag wins, then the ProtectPoint flag, and
 * otherwise the DD command is used. A loaded flag guards AddUI and DetachUI, so a second AddUI is
 * ignored until DetachUI succeeds, and DetachUI does nothing until AddUI has finished.
 */
using System;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ObsaVo
{
    class UIBuilder
    {
        /// <summary>
        /// Short command names; the full name the host knows is the add-in's ProgID, a dot, and
        /// this name, which is how CreateCommand finds an earlier copy.
        /// </summary>
        public const string DD_COMMAND_NAME = "DDBackup";
        public const string PP_COMMAND_NAME = "PPBackup";
        public const string VM_COMMAND_NAME = "VMDirect";
        private const string VS_MENUBAR_COMMANDBAR_NAME = "MenuBar";
        private const string VS_TOOLS_COMMANDBAR_NAME = "Tools";

        /// <summary>
        /// Both flags are read from this one key, so when the key is missing both are off and the
        /// DD command is used.
        /// </summary>
        private const string REG_PROTECTPOINT_PATH = @"SOFTWARE\RENRILIO\JALVETRO";
        private const string REG_PROTECTPOINT_KEY = "EnableSSMSProtectPoint";
        private const string REG_VMDIRECT_KEY = "VMDirectEnabled";

        //Appagent Command Bar Popup
        private const string COMMANDBAR_POPUP_NAME = "AppAgentCmdBarPopup";

        /// <summary>
        /// Kept so DetachUI can delete exactly the toolbar and popup that AddUI created.
        /// </summary>
        private CommandBar m_cmdBar;
        private CommandBarPopup m_cmdBarPopup;

        /// <summary>
        /// True only after AddUI has finished; DetachUI clears it only after all of its steps
        /// succeed.
        /// </summary>
        private bool m_bAddinLoaded = false;
        /// <summary>
        /// Set by the first AddUI call with a non-null argument and kept afterwards, so later calls
        /// may pass null.
        /// </summary>
        private Connect m_AddinObject;

        private UIBuilder()
        {

        }

        #region Singleton
        /// <summary>
        /// volatile, together with the second null check inside the lock, makes concurrent first
        /// callers share one instance and see it fully constructed.
        /// </summary>
        private static volatile UIBuilder instance;
        private static object syncRoot = new Object();

        public static UIBuilder Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new UIBuilder();
                    }
                }

                return instance;
            }
        }
        #endregion Singleton
        #region UI Operations

        /// <summary>
        /// Deletes any command already registered under the same full name, so the add that follows
        /// does not collide with an earlier copy. Item throws ArgumentException when no such
        /// command exists, and that expected case is ignored.
        /// </summary>
        private EnvDTE.Command CreateCommand(string name, string label, string toolTip, object icon)
        {
            
            AddIn ddAddInInstance = m_AddinObject.AddInInstance;
            Commands2 objVSCommands = (Commands2)m_AddinObject.ApplicationObject.Commands;

            try
            {
                EnvDTE.Command tempCmd = objVSCommands.Item(ddAddInInstance.ProgID + "." + name, -1);
                tempCmd.Delete();
            }
            catch (ArgumentException)
            {}

            object[] objArray = new object[0];
            // The status flags make the command supported and enabled from the start, and the
            // style shows it as a button with both picture and text.
            return objVSCommands.AddNamedCommand2(ddAddInInstance, name, label, toolTip, false, icon, ref objArray,
                (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton
            );
        }

        /// <summary>
        /// Creates the UI once per loaded state; the order matters because the popup's position
        /// comes from the Tools control's index.
        /// </summary>
        public void AddUI(Connect objAddin)
        {
            if (!this.m_bAddinLoaded)
            {
                if (objAddin != null)
                {
                    m_AddinObject = objAddin;
                }
                if (m_AddinObject == null)
                {
                    throw (new System.Exception("Uninitialized add-in resource."));
                }
                DTE2 objVSApplication = m_AddinObject.ApplicationObject;
                AddIn ddAddInInstance = m_AddinObject.AddInInstance;
                //Find the "MenuBar" template of VS
                var objCmdBarsVS = (CommandBars)objVSApplication.CommandBars;
                var oTmpCmdBarMenuBar = objCmdBarsVS[VS_MENUBAR_COMMANDBAR_NAME];
                //Available action information list. Applicable to the "Tools" command bar.
                var cmdBarToolBars = objCmdBarsVS[VS_TOOLS_COMMANDBAR_NAME];
                // The last argument marks the toolbar as temporary, so the host does not keep it
                // between sessions and it is rebuilt on each load.
                m_cmdBar = objCmdBarsVS.Add(Resource1.ToolbarCaption, MsoBarPosition.msoBarTop, Type.Missing, true);
                m_cmdBar.Visible = true;

                var cmdbtn_VSTool = (CommandBarControl)cmdBarToolBars.Parent;
                // The Tools command bar's parent is its control on the menu bar, so its Index plus
                // one places the popup right after Tools. For example, Tools at index 6 puts the
                // popup at 7.
                int iMenuInx = cmdbtn_VSTool.Index + 1;
                m_cmdBarPopup = (CommandBarPopup)oTmpCmdBarMenuBar.Controls.Add(
                    MsoControlType.msoControlPopup, Type.Missing, Type.Missing, iMenuInx, true
                );
                this.m_cmdBarPopup.CommandBar.Name = COMMANDBAR_POPUP_NAME;

                // Below code will set the Caption for the AppAgent Popup in SSMS MenuBar
                this.m_cmdBarPopup.Caption = Resource1.MainMenuCaption;

                // Only one command is created: the VMDirect flag is checked first, so when both
                // flags are 1 only the VMDirect command appears.
                if (HasVMDirect())
                {
                    // Below code will create appAgent command, set the name, label and tooltip and icon of the button
                    EnvDTE.Command controlCmd = CreateCommand(VM_COMMAND_NAME,Resource1.VMLabel, Resource1.VMLabel, Resource1.BackupIcon);
                    // Below code will Add the Backup button to the command bar
                    controlCmd.AddControl(m_cmdBar, 1);
                    // Below code will Add the Backup button to the Popup Menu in the SSMS
                    controlCmd.AddControl(m_cmdBarPopup.CommandBar, 1);
                }
                else if (HasProtectPoint())
                {
                    // Position 1 puts the command first on both the toolbar and the popup, as in
                    // the other branches.
                    EnvDTE.Command controlCmd = CreateCommand(PP_COMMAND_NAME, Resource1.PPLabel, Resource1.PPLabel, Resource1.BackupIcon);
                    controlCmd.AddControl(m_cmdBar, 1);
                    controlCmd.AddControl(m_cmdBarPopup.CommandBar, 1);
                }
                else
                {
                    EnvDTE.Command controlCmd = CreateCommand(DD_COMMAND_NAME, Resource1.DDLabel, Resource1.DDLabel, Resource1.BackupIcon);
                    controlCmd.AddControl(m_cmdBar, 1);
                    controlCmd.AddControl(m_cmdBarPopup.CommandBar, 1);
                }


                // The loaded flag is set only after every control exists, so an exception earlier
                // leaves it false and the next AddUI starts over.
                m_cmdBarPopup.Visible = true;
                this.m_bAddinLoaded = true;
            }
        }

        /// <summary>
        /// Does nothing unless AddUI finished; it removes the toolbar and the popup, then every
        /// command whose name contains the add-in's connect prefix.
        /// </summary>
        public void DetachUI()
        {
            if (this.m_bAddinLoaded)
            {
                try
                {
                    //First step: Remove all buttons from the command bar
                    if (m_cmdBar != null)
                    {
                        m_cmdBar.Delete();
                    }

                    if (m_cmdBarPopup != null)
                    {
                        m_cmdBarPopup.Delete(true);
                    }

                    //Remove the command of this Addin
                    foreach (EnvDTE.Command cmd in m_AddinObject.ApplicationObject.Commands)
                    {
                        // Matches commands by name prefix, so any command whose name holds
                        // "ObsaVo.Connect." is deleted.
                        if (cmd.Name.Contains("ObsaVo.Connect."))
                        {
                            cmd.Delete();
                        }
                    }

                    //Set as not loaded
                    this.m_bAddinLoaded = false;

                }
                catch (System.Exception vError)
                {
                    // Any failure is shown in a message box and the loaded flag stays true, so a
                    // later DetachUI attempts the whole removal again.
                    System.Windows.Forms.MessageBox.Show(vError.ToString());
                }
            }
        }

        #endregion //UI Operation

        #region Utility functions

        /// <summary>
        /// Returns true only when EnableSSMSProtectPoint exists and equals 1; a missing key or
        /// value gives false. The boxed value is cast straight to int, so a value stored as another
        /// type lands in the catch, which shows the exception and returns false.
        /// </summary>
        private bool HasProtectPoint()
        {
            RegistryKey regKey = null;
            RegistryKey HklmSelected = null;

            bool IsPPInstallled = false;

            try
            {
                //Determine if it is a 64-bit operating system
                if (Environment.Is64BitOperatingSystem)
                {
                    // The explicit 64-bit view reads the native key even from a 32-bit process,
                    // which would otherwise be redirected to Wow6432Node.
                    HklmSelected = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
            RegistryView.Registry64);
                }
                else
                {
                    //It is a 32-bit operating system.
                    //We do not need to specify the registry view on a 32-bit operating system because
                    //it can only access the 32-bit view.
                    HklmSelected = Registry.LocalMachine;
                }

                regKey = HklmSelected.OpenSubKey(REG_PROTECTPOINT_PATH);

                if (regKey != null)
                {
                    int nPathValue = (int)regKey.GetValue(REG_PROTECTPOINT_KEY, 0);
                    if (nPathValue == 1)
                    {
                        IsPPInstallled = true;
                    }
                    else
                    {
                        IsPPInstallled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                IsPPInstallled = false;
            }

            return IsPPInstallled;            
        }

        /// <summary>
        /// Reads VMDirectEnabled from the same key by the same rules: 1 means true, and any other
        /// value or a missing key or value means false.
        /// </summary>
        private bool HasVMDirect()
        {
            RegistryKey regKey = null;
            RegistryKey HklmSelected = null;

            bool IsVMDirectInstallled = false;

            try
            {
                //Determine if it is a 64-bit operating system
                if (Environment.Is64BitOperatingSystem)
                {
                    HklmSelected = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
            RegistryView.Registry64);
                }
                else
                {
                    //It is a 32-bit operating system.
                    //We do not need to specify the registry view on a 32-bit operating system because
                    //it can only access the 32-bit view.
                    HklmSelected = Registry.LocalMachine;
                }

                regKey = HklmSelected.OpenSubKey(REG_PROTECTPOINT_PATH);

                if (regKey != null)
                {
                    // The default 0 stands in for a missing value, so only a stored 1 enables the
                    // VMDirect command.
                    int nPathValue = (int)regKey.GetValue(REG_VMDIRECT_KEY, 0);
                    if (nPathValue == 1)
                    {
                        IsVMDirectInstallled = true;
                    }
                    else
                    {
                        IsVMDirectInstallled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                IsVMDirectInstallled = false;
            }

            return IsVMDirectInstallled;
        }

        #endregion
    }
}
