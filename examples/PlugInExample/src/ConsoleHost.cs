using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using RENRILIO.RalsaFen.PlugInApi;

namespace PlugInExample
{
    /// <summary>
    /// The recovery program's part toward a plug-in, on the console: message boxes and errors are
    /// printed, machine names come from the resolver.
    /// </summary>
    public class ConsoleHost : IPlugInApplication
    {
        public TaskSession Current;

        public string LocalMachineNameLong { get { return GetFQDNName(Dns.GetHostName()); } }
        public string LocalMachineNameShort { get { return Dns.GetHostName(); } }

        public void SetDateTime(DateTime dateTime) { }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Console.WriteLine("[{0}] {1}", caption, text);
            return DialogResult.OK;
        }

        public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return ShowMessageBox(text, caption, buttons, icon);
        }

        public void LogError(string text) { Console.Error.WriteLine("log: " + text); }
        public void RefreshPlugins(object sender) { }
        public void SendCommand(object sender, Command command, List<object> parameters) { }
        public bool IsCurrentTaskSession(TaskSession session) { return session == Current; }
        public bool IsLocalMachine(string machineName) { return CompareMachineNames(machineName, LocalMachineNameShort); }
        public void GetClientsOnServer(string serverName, List<string> clientList) { clientList.Add(LocalMachineNameShort); }

        public bool CompareMachineNames(string machine1, string machine2)
        {
            return string.Equals(GetNETBIOSName(machine1), GetNETBIOSName(machine2), StringComparison.OrdinalIgnoreCase);
        }

        public string GetNETBIOSName(string machineName) { return machineName.Split('.')[0]; }
        public string GetFQDNName(string machineName) { return Dns.GetHostEntry(machineName).HostName; }
    }
}
