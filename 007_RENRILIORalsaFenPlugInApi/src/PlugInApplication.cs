using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Collections.Generic;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Device notifications a plug-in can send to the host through SendCommand.
    /// </summary>
    public enum Command
    {
        Mount,      // Command to tell NW that a new device ready to use and is now mounted
        Dismount,   // Command to tell NW that a device is dismounted and not longer accessible
        /// <summary>
        /// Alias for the last member, so code can bound loops over the values.
        /// </summary>
        LastEnum = Dismount
    }

    /// <summary>
    /// Services the host console offers to plug-ins: machine-name lookups, message boxes, logging,
    /// refreshing, and commands.
    /// </summary>
    public interface IPlugInApplication
    {
        string LocalMachineNameLong { get; }
        string LocalMachineNameShort { get; }
        void SetDateTime(System.DateTime dateTime);
        DialogResult ShowMessageBox(string strMessage, string strCaption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
        void LogError(string strErrorMessage);
        void RefreshPlugins(object sender);
        void SendCommand(object sender, Command command, System.Collections.Generic.List<object> parameters);
        // Task Session related functions
        bool IsCurrentTaskSession(TaskSession session);
        bool IsLocalMachine(string machineName);
        /// <summary>
        /// Fills the list passed in by the caller rather than returning a new one.
        /// </summary>
        void GetClientsOnServer(string serverName, List<string> clientList);
        bool CompareMachineNames(string machine1, string machine2);
        string GetNETBIOSName(string machineName);
        string GetFQDNName(string machineName);
    }
}
