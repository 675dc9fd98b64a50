// Does SSMS's part for the add-in (015): for each registry setting that chooses the command (none,
// EnableSSMSProtectPoint=1, VMDirectEnabled=1) it connects the add-in, answering its calls into the
// shell's automation model (printed as "SSMS:" lines), then runs the command the add-in created,
// which starts the add-in app (003) in that command's mode.
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.Win32;
using ObsaVo;

class Host : RealProxy, IRemotingTypeInfo
{
    public static string LastCommand;

    readonly string name;

    public Host(Type type) : base(type) { name = type.Name; }
    public string TypeName { get; set; }
    public bool CanCastTo(Type type, object o) { return true; }

    public override IMessage Invoke(IMessage msg)
    {
        var call = (IMethodCallMessage)msg;
        var method = (System.Reflection.MethodInfo)call.MethodBase;
        if (method.DeclaringType == typeof(object))
            return new ReturnMessage(name, null, 0, call.LogicalCallContext, call);
        Console.WriteLine("  SSMS: " + method.DeclaringType.Name + "." + method.Name + "(" + string.Join(", ", call.Args.Select(a => a is Array ? "[]" : a)) + ")");
        if (method.Name == "AddNamedCommand2")
            LastCommand = (string)call.Args[1];
        Type type = method.ReturnType;
        object result = method.Name == "get_ProgID" ? "ObsaVo.Addin" : method.Name == "get_Version" ? "2011.110.7462.6"
            : type == typeof(object) || type.IsInterface ? new Host(type.IsInterface ? type : typeof(IDisposable)).GetTransparentProxy()
            : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
    }
}

class Example
{
    static void Main()
    {
        var dte = (DTE2)new Host(typeof(DTE2)).GetTransparentProxy();
        var addIn = (AddIn)new Host(typeof(AddIn)).GetTransparentProxy();
        foreach (string setting in new[] { "", "EnableSSMSProtectPoint", "VMDirectEnabled" })
        {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\JALVETRO", "EnableSSMSProtectPoint", setting == "EnableSSMSProtectPoint" ? 1 : 0);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\JALVETRO", "VMDirectEnabled", setting == "VMDirectEnabled" ? 1 : 0);
            Console.WriteLine("Connecting the add-in" + (setting == "" ? "" : " with " + setting + "=1") + ":");
            var connect = new Connect();
            Array custom = new object[0];
            connect.OnConnection(dte, ext_ConnectMode.ext_cm_AfterStartup, addIn, ref custom);
            string command = addIn.ProgID + "." + Host.LastCommand;
            Console.WriteLine("Running " + command + ": starts " + Connect.AppPath);
            object input = null, output = null;
            bool handled = false;
            try
            {
                connect.Exec(command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
                Console.WriteLine("  started, handled=" + handled);
            }
            catch (Exception ex)
            {
                Console.WriteLine("  not started: " + ex.Message);
            }
            connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }
    }
}
