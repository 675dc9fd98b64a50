/*
 * Entry point: parses the command line and, only if that succeeds, creates a CmdLineExec and runs
 * the chosen command, printing progress lines around each step. Any exception that escapes is
 * caught and its message printed. Main returns void, so success or failure shows only in the
 * console output.
 */
using System;

namespace MountCl
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Begin..Parsing Command line Options");
            try
            {
                if (!ParseCmdLine.ParseCommandOptions(args))
                {
                    Console.WriteLine("Exiting application");
                    return;
                }
                Console.WriteLine("Done..Parsing Command line Options");

                Console.WriteLine("Begin..Executing Command line");

                CmdLineExec cmdLineExec = new CmdLineExec();

                if (!cmdLineExec.Execute()) 
                {
                    Console.WriteLine("Command Execution Failed. Exiting Application");
                    return;
                }
                Console.WriteLine("Done..Executing Command line");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }

            Console.WriteLine("Exiting Application");
        }
    }
}
