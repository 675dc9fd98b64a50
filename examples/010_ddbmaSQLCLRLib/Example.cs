// Does SQL Server's part for the CLR procedure RunBackup (010): runs it the way EXEC
// dbo.RunBackup '<arguments>' would, with the install path in the registry. The procedure starts
// ddbmsqlsv from <install path>\bin and stops where it sends the agent's output to the caller
// (SqlContext.Pipe: no SQL Server here); the backup catalog then shows the agent ran.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ddbmaSQLCLRLib;
using Microsoft.Win32;

class Example
{
    static void Main(string[] args)
    {
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\DDBMSS", "Path", args[0]);
        string parameters = "-c sqlhost1 -l full -a \"NSR_DFA_SI_DD_HOST=dd1.example\" -a \"NSR_DFA_SI_DEVICE_PATH=su1\" \"MSSQL$PROD:sales\"";
        Console.WriteLine("EXEC dbo.RunBackup '" + parameters + "'");
        try
        {
            DDBMASQL.RunBackup(parameters);
        }
        catch (NullReferenceException)
        {
            Console.WriteLine("The procedure stopped at SqlContext.Pipe (no SQL Server here).");
        }
        string catalog = Environment.GetEnvironmentVariable("BACKUP_CATALOG");
        for (int i = 0; i < 100 && !File.Exists(catalog); i++)
            Thread.Sleep(100);
        Console.WriteLine("The agent ran; backup catalog " + catalog + ":");
        Console.WriteLine(string.Join("\n", File.ReadAllLines(catalog).Select(l => "  " + l.Replace('\t', ' '))));
    }
}
