using System;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Extensibility;

namespace ObsaVo
{
    /// <summary>
    /// The add-in object SSMS creates: on connection it adds the toolbar and menu with the backup
    /// command; running that command starts the add-in app (NWSSMSAddinApp.exe, beside this
    /// assembly) in the command's mode, passed as its argument (DD, ProtectPoint or VM).
    /// </summary>
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        public const string APP_NAME = "NWSSMSAddinApp.exe";

        private DTE2 _applicationObject;
        private AddIn _addInInstance;

        public DTE2 ApplicationObject { get { return _applicationObject; } }
        public AddIn AddInInstance { get { return _addInInstance; } }

        /// <summary>
        /// From the host's version: 11 (2012) and later, 10.50 (2008 R2), else 2008.
        /// </summary>
        public enSSMSVersion SSMSVer { get; private set; }

        public static string AppPath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), APP_NAME); }
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _applicationObject = (DTE2)application;
            _addInInstance = (AddIn)addInInst;
            Version version;
            SSMSVer = !Version.TryParse(_applicationObject.Version, out version) || version.Major >= 11 ? enSSMSVersion.SSMS2012
                : version.Minor >= 50 ? enSSMSVersion.SSMS2008R2 : enSSMSVersion.SSMS2008;
            UIBuilder.Instance.AddUI(this);
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            UIBuilder.Instance.DetachUI();
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        public void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText, ref vsCommandStatus StatusOption, ref object CommandText)
        {
            if (NeededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone && GetAppMode(CmdName) != null)
            {
                StatusOption = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
            }
        }

        public void Exec(string CmdName, vsCommandExecOption ExecuteOption, ref object VariantIn, ref object VariantOut, ref bool Handled)
        {
            Handled = false;
            string mode = GetAppMode(CmdName);
            if (ExecuteOption == vsCommandExecOption.vsCommandExecOptionDoDefault && mode != null)
            {
                System.Diagnostics.Process.Start(AppPath, mode);
                Handled = true;
            }
        }

        /// <summary>
        /// The app mode of one of this add-in's commands (full name: ProgID.command), else null.
        /// </summary>
        private string GetAppMode(string cmdName)
        {
            string prefix = _addInInstance.ProgID + ".";
            if (cmdName == prefix + UIBuilder.DD_COMMAND_NAME)
                return "DD";
            if (cmdName == prefix + UIBuilder.PP_COMMAND_NAME)
                return "ProtectPoint";
            if (cmdName == prefix + UIBuilder.VM_COMMAND_NAME)
                return "VM";
            return null;
        }
    }
}
