using System;
using System.Linq;

namespace ddbmaSQLCLRDeployApp
{
    /// <summary>
    /// Class used to process command line arguments for the application
    /// this is not using getopt.Net because I do not want to have to distribute
    /// this library with the application.
    /// </summary>
    public class DeployAppArgs
    {
        /// <summary>
        /// These are the status codes returned by processArgs. Only ERROR_SUCCESS lets parsing
        /// continue.
        /// </summary>
        public static int ERROR_SUCCESS = 0;
        public static int ERROR_USAGE = 1;
        public static int ERROR_BAD_ARG = 2;
        public static int ERROR_FAILED = 3;

        /// <summary>
        /// Flag to determine if the selected operation is an install or uninstall.
        /// </summary>
        public bool isInstall {get; set;}
        /// <summary>
        /// Flag to determine if the isQuiet option was selected.
        /// </summary>
        public bool isQuiet {get; set;}
        /// <summary>
        /// Name of the instance
        /// </summary>
        public string instanceName {get; set;}
        /// <summary>
        /// Name of the User that wants to connect to the instance.
        /// </summary>
        public string username {get; set;}
        /// <summary>
        /// Password of the User.
        /// </summary>
        public string password {get; set;}
        /// <summary>
        /// Flag to determine if the -r option was selected.
        /// </summary>
        public bool installPP {get; set;}
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public DeployAppArgs()
        {
            // Defaults apply when the options are absent: install mode, non-quiet, no -r, and
            // empty strings for names and password.
            this.isInstall = true;
            this.isQuiet = false;
            this.installPP = false;
            instanceName = String.Empty;
            username = String.Empty;
            password = String.Empty;
        }
        /// <summary>
        /// Processes the command line arguments and returns a status code.
        /// 
        /// Supported Arguments
        /// 
        /// -help .. show the help text
        /// -h .. show the help text
        /// -m ..install or uninstall
        /// -i ..instanceName
        /// -u ..username
        /// -p ..password
        /// -q ..quiet output
        /// -r ..installPP
        /// 
        /// </summary>
        /// <param name="args">arguments to process.</param>
        public int processArgs(String[] args)
        {
            int status = ERROR_SUCCESS;
            // Stops at the first non-success status, so later arguments are not examined once help
            // is requested or an error is reported.
            for (int i = 0; (i < args.Length) && (status == ERROR_SUCCESS); i++)
            {
                String arg = String.Empty;
                String option = args[i];
                // A repeated option overwrites the earlier value, since each case assigns without
                // checking.
                switch (args[i])
                {
                    case "-h":
                    case "-help":
                        status = ERROR_USAGE;
                        break;
                    case "-i":
                        status = getOption(args, i, out arg);
                        if (status == ERROR_SUCCESS)
                        {
                            instanceName = arg;
                            // Skips the value consumed by getOption so it is not parsed again as
                            // an option.
                            i++;
                        }
                        break;
                    case "-m":
                        status = getOption(args, i, out arg);
                        if (status == ERROR_SUCCESS)
                        {
                            // Comparison is case-insensitive, so "Install" and "UNINSTALL" are
                            // accepted.
                            if (arg.ToLower().Equals("install"))
                                isInstall = true;
                            else if (arg.ToLower().Equals("uninstall"))
                                isInstall = false;
                            else
                            {
                                Console.WriteLine("Unexpected argument '" + arg + "' was specified. Supported values for -m are install or uninstall.");
                                status = ERROR_BAD_ARG;
                            }
                            // The value is skipped even when it is rejected, though the loop ends
                            // on the bad status anyway.
                            i++;
                        }
                        break;
                    case "-p":
                        status = getOption(args, i, out arg);
                        if (status == ERROR_SUCCESS)
                        {
                            password = arg;
                            i++;
                        }
                        break;
                    case "-q":
                        isQuiet = true;
                        break;
                    case "-r":
                        installPP = true;
                        break;
                    case "-u":
                        status = getOption(args, i, out arg);
                        if (status == ERROR_SUCCESS)
                        {
                            username = arg;
                            i++;
                        }
                        break;
                    // Unknown options, and stray values not preceded by an option, end parsing
                    // with ERROR_BAD_ARG.
                    default:
                        Console.WriteLine("Unexpected argument '" + option + "' was specified.");
                        status = ERROR_BAD_ARG;
                        break;
                }
            }

            return status;
        }
        /// <summary>
        /// Checks to see if the arguments have a parameter.  Since all of the app
        /// arguments have an option starting with - is considered a bad parameter.
        /// </summary>
        /// <param name="args">argument list</param>
        /// <param name="i">current index into the argument list to check for the option</param>
        /// <param name="option">found option</param>
        /// <returns></returns>
        private int getOption(String[] args, int i, out String option)
        {
            int status = ERROR_SUCCESS;
            option = String.Empty;

            // The option needs a following element. For args {"-u"}, Length 1 is not greater than
            // i+1 = 1, so the value is reported as missing.
            if (args.Length > (i + 1))
            {
                option = args[i+1];
                // A value beginning with '-' is taken as the next option, not a value. This means
                // a password or name starting with '-' cannot be given this way. An empty string
                // is accepted as a value.
                if (option.Length > 0 && option[0] == '-')
                {
                    Console.WriteLine("Expected an option for the argument '" + args[i] +"'.");
                    status = ERROR_BAD_ARG;
                }
            }
            else
            {
                Console.WriteLine("Expected an option for the argument '" + args[i] + "'.");
                status = ERROR_BAD_ARG;
            }

            return status;
        }
        /// <summary>
        /// This method is used to retreive the password from the install tool. 
        /// I could use readline, but I do not want the password to be in clear text on the
        /// console. 
        /// </summary>
        public void getPassword()
        {
            ConsoleKeyInfo key;
            do
            {
                // Passing true keeps the typed key from being echoed, so only the masking
                // characters appear. Any key other than Backspace or Enter is appended as its
                // KeyChar, including control keys.
                key = Console.ReadKey(true);

                // Any key other than Backspace or Enter is part of the password.
                if (key.Key != ConsoleKey.Backspace && key.Key != ConsoleKey.Enter)
                {
                    // Append the character to the password.
                    password += key.KeyChar;
                    // Print password mask every time a key is pressed.
                    Console.Write("*");
                }
                else
                {
                    if (key.Key == ConsoleKey.Backspace && password.Length > 0)
                    {
                        password = password.Substring(0, password.Length - 1);
                        Console.Write("\b \b");
                    }
                }
            }
            while (key.Key != ConsoleKey.Enter);

            // Ends the masked line, because Enter was read without echo.
            Console.WriteLine();
        }
    }
}
