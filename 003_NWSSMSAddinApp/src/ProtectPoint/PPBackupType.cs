using System.Text;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// One kind of backup offered by the backup form: its name, the program and T-SQL procedure
    /// that run it, and how its command line is built.
    /// </summary>
    abstract class PPBackupType
    {
        protected PPBackupType(PPBackupFormUserControl parent, string name, string procName, string tsqlName)
        {
            Parent = parent;
            Name = name;
            ProcName = procName;
            TsqlName = tsqlName;
        }

        public PPBackupFormUserControl Parent { get; private set; }
        public string Name { get; private set; }
        public string ProcName { get; private set; }
        public string TsqlName { get; private set; }

        public abstract string BuildInstanceSaveSet();
        public abstract string AppendDatabase(string instanceSaveSet, string database);
        public abstract string BuildBasicCmdLine();
        public abstract string ValidateBackupSettings();

        /// <summary>
        /// Adds the options every backup type takes from the backup preferences: the debug level when a debug log is wanted.
        /// </summary>
        protected void AddCommonOptions(StringBuilder command)
        {
            var prefs = UIPersistentStorage.Singleton.PPBackupPrefs;
            if (prefs.CreateDebugLog)
            {
                command.AppendFormat(" -D {0}", prefs.DebugLevel);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
