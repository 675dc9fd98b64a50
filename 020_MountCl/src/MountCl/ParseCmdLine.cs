/*
 * Parses and validates the command-line arguments into public static fields that CmdLineExec later
 * reads, so the whole program shares one set of parsed values. ParseCommandOptions feeds the
 * arguments to an NDesk OptionSet whose callbacks store each raw string. It then checks the mode,
 * mount type and client, and calls ValidateAndParseParametersForMode to enforce each mode's
 * required options and split comma lists into the *Arr arrays. It prints help or an error and
 * returns false whenever parsing or a check fails, and returns true only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NDesk.Options;
using MountService;
using MountService.Common;
using System.Runtime.InteropServices;


namespace MountCl
{
    class ParseCmdLine
    {
        /// <summary>
        /// Raw option values as typed. Each stays null when its option is absent, and the later
        /// checks test for null to detect missing required options.
        /// </summary>
        public static string mode = null;
        public static string mountType = null;
        public static string client = null;
        public static string server = null;
        public static string name = null;
        public static string sOptions = null;
        public static string passPhrases = null;
        public static string backupNames = null;
        public static string backupTimes = null;
        public static string backupLevels = null;
        public static string ssIds = null;
        public static string path = null;
        public static string paths = null;
        /// <summary>
        /// 0 means -t was not given; Mount and MountEvents reject 0.
        /// </summary>
        public static uint timeOut = 0;
        /// <summary>
        /// Separator for every comma list: save set ids, options, paths, and backup names, times
        /// and levels.
        /// </summary>
        private const char delimIntChar = ',';
        public static bool verbose = false;
        /// <summary>
        /// Replaced by the arguments that OptionSet.Parse could not match; these are printed only
        /// in verbose mode.
        /// </summary>
        public static List<string> extra = new List<string>();
        /// <summary>
        /// Set by -?, -h or --help. It makes ParseCommandOptions print help and examples and return
        /// false.
        /// </summary>
        private static bool showHelp = false;

        // Input Values Arrays
        public static string[] optionsArr = null;
        /// <summary>
        /// These arrays are filled only by ValidateAndParseParametersForMode. Mount sets all of
        /// them (optionsArr only when -o was given, pathsArr only with -p or --ps), and Admin sets
        /// only optionsArr. In the other modes they stay null.
        /// </summary>
        public static string[] backupNamesArr = null;
        public static string[] backupTimesArr = null;
        public static string[] backupLevelsArr = null;
        public static string[] ssIdsArr = null;
        public static string[] pathsArr = null;

        // List of Valid Inputs
        public static List<string> modeList = new List<string>()
        {
            "Mount",
            "DisMount",
            "DisMountAll",
            "IsMount",
            "ListMount",
            "GetExpireTime",
            "MountEvents",
            "Admin"
        };

        /// <summary>
        /// Mount types accepted for every mode except Admin and DisMountAll. This match is
        /// case-sensitive, as is the mode match against modeList.
        /// </summary>
        public static List<string> mountTypeList = new List<string>()
        {
            "BBB",
            "STUB",
            "VFS"
        };

        public static bool ParseCommandOptions(string[] args)
        {
            // Checks run in order and stop at the first failure, which prints its message and the
            // option help.
            bool bRetValue = false;

            // In these prototypes a trailing = marks an option that needs a value and | separates
            // aliases, so -m Mount and --mode=Mount both set mode. The -t callback is typed
            // UInt32, so OptionSet converts the text, and a value it can't convert makes Parse
            // throw OptionException.
            var p = new OptionSet() {
                { "m=|mode=", "Mode is Mount,DisMount,DisMountAll,IsMount,ListMount,GetExpireTime,MountEvents,Admin",
                (string m) => ParseCmdLine.mode = m },
                { "mt=|type=","Mount Type is BBB, STUB, VFS, etc.",
                (string mt) => ParseCmdLine.mountType = mt },
                { "s=|server=","Server",
                (string s) => ParseCmdLine.server = s },
                { "c=|client=","Client",
                (string c) => ParseCmdLine.client = c },
                { "n=|name=","Mount Point Name",
                (string n) => ParseCmdLine.name = n },
                { "ss=|ssids=","Save set ids i.e. ssid1,ssid2,ssidn",
                (string ss) => ParseCmdLine.ssIds = ss },
                { "pp=","Password Phrases i.e. pp1,pp22,ppn",
                (string pp) => ParseCmdLine.passPhrases = pp },
                { "p=|path=","Path to apply to all save sets",
                (string pth) => ParseCmdLine.path = pth },
                { "bn=|bns=","Backup names for the save set i.e. bn1,bn2,bnn",
                (string bn) => ParseCmdLine.backupNames = bn },
                { "bt=|bts=","Backup times (UTC) for the save set i.e. bt1,bt2,btn",
                (string bt) => ParseCmdLine.backupTimes = bt },
                { "bl=|bls=","Backup levels for the save set bl1,bl2,bln",
                (string bl) => ParseCmdLine.backupLevels = bl },
                { "ps=|paths=","Paths for each save set. path1,path2,pathn",
                (string ps) => ParseCmdLine.paths = ps },
                { "o=|options=","Options",
                (string op) => ParseCmdLine.sOptions = op },
                { "t=|timeOut=","Timeout(ms)",
                (UInt32 t) => ParseCmdLine.timeOut = t },
                 { "v|verbose", "Verbose",
                (string v) => ParseCmdLine.verbose = true },
                { "?|h|help", "Show Help",
                (string h) => showHelp = true },
            };

            try
            {
                // Parse runs the callbacks above and returns the arguments it did not recognize.
                ParseCmdLine.extra = p.Parse(args);
            }
            catch (OptionException e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("Try --help for more information.");
                ShowHelp(p);
                return bRetValue;
            }

            // Help is checked after parsing, so -h wins over any other options. Returning false
            // makes Main exit without running a command.
            if (showHelp)
            {
                ShowHelp(p);
                ShowExamples();
                return bRetValue;
            }

            // Check that mode, mountType and client are specified
            if ((mode == null) || !modeList.Contains(mode))
            {
                Console.WriteLine("Invalid Mode");
                ShowHelp(p);
                return bRetValue;
            }

            // Admin and DisMountAll run without a mount type or client, and every other mode needs
            // both. For example, -m ListMount without --mt fails here.
            if(mode != "Admin" && mode != "DisMountAll")
            {
                if((mountType == null) || !mountTypeList.Contains(mountType))
                {
                    Console.WriteLine("Invalid MountType");
                    ShowHelp(p);
                    return bRetValue;
                }

                if (client == null)
                {
                    Console.WriteLine("Invalid client");
                    ShowHelp(p);
                    return bRetValue;
                }
            }

            // The per-mode checks and list splitting run last, once the mode is known to be valid.
            if(!ValidateAndParseParametersForMode())
            {
                ShowHelp(p);
                return bRetValue;
            }

            // Output to console for debugging
            if (verbose)
            {
                Console.WriteLine("Command line parameters are the following");
                Console.WriteLine("mode: " + mode);
                Console.WriteLine("mount type: " + mountType);
                Console.WriteLine("client: " + client);
                Console.WriteLine("server: " + server);
                Console.WriteLine("name: " + name);
                Console.WriteLine("options: " + sOptions);
                // Pass phrases are masked rather than echoed.
                Console.WriteLine("pass phrases: " + (passPhrases == null ? "" : "********"));
                Console.WriteLine("backup names: " + backupNames);
                Console.WriteLine("backup times: " + backupTimes);
                Console.WriteLine("backup levels: " + backupLevels);
                Console.WriteLine("ssIds: " + ssIds);
                Console.WriteLine("path: " + path);
                Console.WriteLine("paths: " + paths);
                Console.WriteLine("timeOut: " + timeOut);

                if (ParseCmdLine.extra.Count > 0)
                {
                    Console.WriteLine(string.Join(" ", ParseCmdLine.extra.ToArray()));
                }
            }

            bRetValue = true;

            return bRetValue;
        }

        private static void ShowHelp(OptionSet p)
        {
            Console.WriteLine("Usage: MountCl [Options]");
            Console.WriteLine("Options:");
            // Prints each option's prototype and description from the OptionSet.
            p.WriteOptionDescriptions(Console.Out);
        }

        private static void ShowExamples()
        {
            Console.WriteLine("Examples:");
            Console.WriteLine("  1)  MountCl.exe -m Mount --mt=STUB -c testclient -n tempname -p C:\\temp1 --bn=testdb1 --bt=14768000 --bl=full --ssids=12345678 -t 1000000  -v");
            Console.WriteLine("  2)  MountCl.exe -m DisMount --mt=STUB -c testclient -n tempname -v");
            Console.WriteLine("  3)  MountCl.exe -m DisMountAll --mt=STUB -c testclient -v");
            Console.WriteLine("  4)  MountCl.exe -m IsMount --mt=STUB -c testclient -n tempname -v");
            Console.WriteLine("  5)  MountCl.exe -m ListMount --mt=STUB -c testclient -v");
            Console.WriteLine("  6)  MountCl.exe -m MountEvents --mt=STUB -c testclient -t 15000 -v");
            Console.WriteLine("  7)  MountCl.exe -m GetExpireTime --mt=STUB -c testclient -v");
            Console.WriteLine("  8)  MountCl.exe -m Admin -o EndMountService -v");
        }

        /// <summary>
        /// Only Mount has several required options and fills the parsed arrays. The other modes
        /// check at most one value, and Admin also splits its options.
        /// </summary>
        public static bool ValidateAndParseParametersForMode()
        {
            bool bRetValue = false;

            // Required parameters based on Mode
            if (ParseCmdLine.mode == "Mount")
            {
                if (ParseCmdLine.name == null)
                {
                    Console.WriteLine("Invalid Required Parameters 'name' for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                if (ParseCmdLine.ssIds == null)
                {
                    Console.WriteLine("Invalid Required Parameters 'ssIds' for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                if (ParseCmdLine.backupNames == null)
                {
                    Console.WriteLine("Invalid Required Parameters 'backupNames' for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                if (ParseCmdLine.backupTimes == null)
                {
                    Console.WriteLine("Invalid Required Parameters 'backupTimes' for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                if (ParseCmdLine.backupLevels == null)
                {
                    Console.WriteLine("Invalid Required Parameters 'backupLevels' for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                // timeOut is compared with 0 because an absent -t leaves the field at its initial
                // 0.
                if (ParseCmdLine.timeOut == 0) 
                {
                    Console.WriteLine("Invalid Required Parameters 'timeOut' for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                if (ParseCmdLine.ssIds != null)
                {
                    // For example, --ssids=12345678,87654321 gives two entries. String.Split keeps
                    // empty entries, so 1,,2 gives three with an empty middle one.
                    ParseCmdLine.ssIdsArr = ssIds.Split(ParseCmdLine.delimIntChar);
                }

                if (ParseCmdLine.sOptions != null)
                {
                    // Options are optional for Mount; without -o, optionsArr stays null.
                    ParseCmdLine.optionsArr = sOptions.Split(ParseCmdLine.delimIntChar);
                }

                // --paths wins when both are given. A single --path is given to every save set.
                if (ParseCmdLine.paths != null)
                {
                    ParseCmdLine.pathsArr = paths.Split(ParseCmdLine.delimIntChar);
                }
                else if(ParseCmdLine.path != null)
                {
                    // ssIdsArr is already set above, so the single path is copied once per save
                    // set. For example, --ssids=1,2,3 -p C:\temp1 gives three copies of C:\temp1.
                    ParseCmdLine.pathsArr = new string[ssIdsArr == null ? 1 : ssIdsArr.Length];
                    for (int i = 0; i < ParseCmdLine.pathsArr.Length; i++) ParseCmdLine.pathsArr[i] = path;
                }

                if (ParseCmdLine.backupNames != null)
                {
                    // Backup names are split by Util.SplitQuotedStr with the same comma, rather
                    // than by String.Split like the other lists.
                    ParseCmdLine.backupNamesArr = Util.SplitQuotedStr(backupNames, ParseCmdLine.delimIntChar, false);
                }

                if (ParseCmdLine.backupTimes != null)
                {
                    // Backup times stay strings here; the option help describes them as UTC.
                    ParseCmdLine.backupTimesArr = ParseCmdLine.backupTimes.Split(ParseCmdLine.delimIntChar);
                }

                if (ParseCmdLine.backupLevels != null)
                {
                    ParseCmdLine.backupLevelsArr = ParseCmdLine.backupLevels.Split(ParseCmdLine.delimIntChar);
                }               
            }
            else if (ParseCmdLine.mode == "DisMount" || ParseCmdLine.mode == "IsMount")
            {
                // DisMount and IsMount need only the mount point name.
                if (ParseCmdLine.name == null)
                {
                    Console.WriteLine("Invalid Required Parameters for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }
            }
            else if (ParseCmdLine.mode == "MountEvents")
            {
                // MountEvents needs a nonzero timeOut because it sleeps that many milliseconds
                // while waiting for events.
                if (ParseCmdLine.timeOut == 0)
                {
                    Console.WriteLine("Invalid Required Parameters for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }
            }
            else if (ParseCmdLine.mode == "DisMountAll" || ParseCmdLine.mode == "ListMount" || ParseCmdLine.mode == "GetExpireTime")
            {
                // Do nothing..no required parameters
            }
            else if (ParseCmdLine.mode == "Admin")
            {
                if (ParseCmdLine.sOptions == null)
                {
                    Console.WriteLine("Invalid Required Parameters for {0} mode", ParseCmdLine.mode);
                    return bRetValue;
                }

                // The first comma field selects the admin command, as in -o EndMountService.
                ParseCmdLine.optionsArr = sOptions.Split(ParseCmdLine.delimIntChar);
            }
            else
            {
                Console.WriteLine("Unsupported Mode: {0}", ParseCmdLine.mode);
                return bRetValue;
            }

            bRetValue = true;

            return bRetValue;
        }
    }
}
