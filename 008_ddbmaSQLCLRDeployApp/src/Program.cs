using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace ddbmaSQLCLRDeployApp
{
    /// <summary>
    /// Installs the SQL CLR procedures of ddbmaSQLCLRLib.dll (beside this program) in the master
    /// database of an instance, or uninstalls them. Returns the DeployAppArgs status codes.
    /// </summary>
    class Program
    {
        const string ASSEMBLY_NAME = "ddbmaSQLCLRLib";
        static readonly string[] DD_PROCEDURES = { "RunBackup", "RunRestore", "RunDelete" };
        static readonly string[] PP_PROCEDURES = { "RunPPBackup", "RunPPRestore", "RunPPAdmin" };

        static int Main(string[] args)
        {
            DeployAppArgs appArgs = new DeployAppArgs();
            int status = appArgs.processArgs(args);
            if (status == DeployAppArgs.ERROR_USAGE)
            {
                Console.WriteLine("Usage: ddbmaSQLCLRDeployApp.exe [-m install|uninstall] [-i instance] [-u user [-p password]] [-q] [-r]");
                Console.WriteLine("  -m  install (default) or uninstall the procedures\n  -i  SQL Server instance (default: the local default instance)");
                Console.WriteLine("  -u  SQL login (default: Windows authentication); -p its password, asked for when left out");
                Console.WriteLine("  -q  quiet\n  -r  also the ProtectPoint procedures (RunPPBackup, RunPPRestore, RunPPAdmin)");
            }
            if (status != DeployAppArgs.ERROR_SUCCESS)
                return status;

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = appArgs.instanceName.Length > 0 ? appArgs.instanceName : ".";
            builder.InitialCatalog = "master";
            builder.IntegratedSecurity = appArgs.username.Length == 0;
            if (!builder.IntegratedSecurity)
            {
                if (appArgs.password.Length == 0)
                {
                    Console.Write("Password for " + appArgs.username + ": ");
                    appArgs.getPassword();
                }
                builder.UserID = appArgs.username;
                builder.Password = appArgs.password;
            }

            string[] procedures = appArgs.installPP ? DD_PROCEDURES.Concat(PP_PROCEDURES).ToArray() : DD_PROCEDURES;
            try
            {
                using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
                {
                    if (!appArgs.isQuiet)
                        Console.WriteLine("Connecting to " + builder.DataSource + "...");
                    conn.Open();
                    if (appArgs.isInstall)
                    {
                        Run(conn, appArgs, "EXEC sp_configure 'clr enabled', 1; RECONFIGURE; ALTER DATABASE [master] SET TRUSTWORTHY ON", null);
                        Run(conn, appArgs, "CREATE ASSEMBLY [" + ASSEMBLY_NAME + "] FROM @bits WITH PERMISSION_SET = UNSAFE",
                            File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ASSEMBLY_NAME + ".dll")));
                        foreach (string name in procedures)
                            Run(conn, appArgs, "CREATE PROCEDURE [dbo].[" + name + "] @bkParam NVARCHAR(MAX)" + (name == "RunPPRestore" ? ", @stdin NVARCHAR(MAX)" : "") +
                                " AS EXTERNAL NAME [" + ASSEMBLY_NAME + "].[ddbmaSQLCLRLib.DDBMASQL].[" + name + "]", null);
                    }
                    else
                    {
                        foreach (string name in procedures)
                            Run(conn, appArgs, "IF OBJECT_ID(@name) IS NOT NULL DROP PROCEDURE [dbo].[" + name + "]", "dbo." + name);
                        Run(conn, appArgs, "IF EXISTS (SELECT * FROM sys.assemblies WHERE name = @name) DROP ASSEMBLY [" + ASSEMBLY_NAME + "]", ASSEMBLY_NAME);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine((appArgs.isInstall ? "Install" : "Uninstall") + " failed: " + e.Message);
                return DeployAppArgs.ERROR_FAILED;
            }

            if (!appArgs.isQuiet)
                Console.WriteLine((appArgs.isInstall ? "Installed " : "Uninstalled ") + string.Join(", ", procedures));
            return DeployAppArgs.ERROR_SUCCESS;
        }

        /// <summary>
        /// Runs one batch; a byte array is passed as @bits, a string as @name.
        /// </summary>
        static void Run(SqlConnection conn, DeployAppArgs appArgs, string sql, object value)
        {
            if (!appArgs.isQuiet)
                Console.WriteLine(sql);
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                if (value != null)
                    cmd.Parameters.AddWithValue(value is byte[] ? "@bits" : "@name", value);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
