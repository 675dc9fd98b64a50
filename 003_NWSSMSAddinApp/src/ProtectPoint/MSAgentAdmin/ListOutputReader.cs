/*
 * Turns the line-by-line key/value output of a listing run into calls on a ListOutputProcessor.
 * Each line loses everything up to and including its first space. The rest is matched against
 * tab-ended prefixes, and the text after the matched prefix goes to one processor callback. A
 * VERSION line opens a record, first closing any record still open, and the inRecord flag carries
 * that state between calls. A null or empty line reports the end of output, and an error line is
 * shown to the user in a message box.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace NWSSMSAddinApp.ProtectPoint.MSAgentAdmin
{
    /// <summary>
    /// Keeps open-record state between calls, so one reader instance belongs to one output stream.
    /// </summary>
    public class ListOutputReader
    {
        private const string VERSION = "VERSION\t";
        private const string VERSION_TIME = "VERSION_TIME\t";
        private const string SNAPSHOTSETID = "VERSION_ATTRIBUTE\tNSR_SNAPSHOT_SESSIONID\t";
        private const string SNAPSHOTTYPES = "VERSION_SNAPSHOT_TYPES\t";
        private const string VOLUME = "VERSION_VOLUME\t";
        private const string DATABASE_FILEPATH = "VERSION_DATABASE_FILEPATH\t";
        private const string LOGFILES_FILEPATH = "VERSION_LOGFILES_FILEPATH\t";
        private const string VERSION_SAVESET = "VERSION_SAVESET\t";
        private const string VERSION_ERROR = "VERSION_ERROR\t";

        // AAG related consts
        private const string VERSION_ATTRIB_AG_NAME = "VERSION_ATTRIBUTE\tNSR_SQL_AG_NAME\t";

        private ListOutputProcessor processor;

        /// <summary>
        /// True from the first reported VERSION line onward; each later VERSION line closes the
        /// open record with RecordFinished before starting the next.
        /// </summary>
        private bool inRecord = false;

        public ListOutputReader(ListOutputProcessor processor)
        {
            this.processor = processor;
        }

        public void ReadLine(string line)
        {
            // Null lands here too, because the asynchronous process output reader passes null when
            // the stream closes.
            if (string.IsNullOrEmpty(line))
            {
                processor.OutputComplete();
            }
            else
            {
                // IndexOf gives -1 when there is no space, so Remove(0, 0) leaves the line whole;
                // "x VERSION\t12" becomes "VERSION\t12".
                int index = line.IndexOf(" ");
                line = line.Remove(0, index + 1);
                // The trailing tab keeps "VERSION\t" from matching VERSION_TIME or the other
                // VERSION_ keys. A line that matches no prefix is ignored, and that includes other
                // VERSION_ATTRIBUTE names.
                if (line.StartsWith(VERSION))
                {
                    if (inRecord)
                    {
                        processor.RecordFinished();
                        inRecord = false;
                    }

                    processor.RecordStarted(line.Substring(VERSION.Length));
                    inRecord = true;
                }
                else if (line.StartsWith(VERSION_TIME))
                {
                    line = line.Substring(VERSION_TIME.Length);
                    // long.Parse throws FormatException if the rest is not a whole number.
                    long time = long.Parse(line);
                    processor.TimestampFound(time);
                }
                else if (line.StartsWith(SNAPSHOTSETID))
                {
                    string snapshotSetId = line.Substring(SNAPSHOTSETID.Length);
                    processor.SnapshotSetIdFound(snapshotSetId);
                }
                else if (line.StartsWith(SNAPSHOTTYPES))
                {
                    string types = line.Substring(SNAPSHOTTYPES.Length);
                    // Each tab-separated name must exactly match a SnapshotType member, otherwise
                    // Enum.Parse throws ArgumentException.
                    List<SnapshotType> typesList = types.Split('\t').Select(s => (SnapshotType)Enum.Parse(typeof(SnapshotType), s)).ToList();
                    processor.SnapshotTypesFound(typesList);
                }
                else if (line.StartsWith(VOLUME))
                {
                    string[] volumes = line.Substring(VOLUME.Length).Split('\t');

                    // The first field is the volume and the second is skipped: "V:\tx\ta\tb"
                    // yields "V:" and ["a", "b"]. A single field yields an empty sequence.
                    processor.VolumeFound(volumes[0], volumes.Skip(2));
                }
                else if (line.StartsWith(DATABASE_FILEPATH))
                {
                    string databaseFile = line.Substring(DATABASE_FILEPATH.Length);
                    processor.DatabaseFileFound(databaseFile);
                }
                else if (line.StartsWith(LOGFILES_FILEPATH))
                {
                    string logFile = line.Substring(LOGFILES_FILEPATH.Length);
                    processor.LogFileFound(logFile);
                }
                else if (line.StartsWith(VERSION_SAVESET))
                {
                    string saveSetId = line.Substring(VERSION_SAVESET.Length);
                    processor.AAGSaveSetFound(saveSetId);
                }
                else if (line.StartsWith(VERSION_ATTRIB_AG_NAME))
                {
                    string AGName = line.Substring(VERSION_ATTRIB_AG_NAME.Length);
                    processor.AGNameFound(AGName);
                }
                else if (line.StartsWith(VERSION_ERROR))
                {
                    string error = line.Substring(VERSION_ERROR.Length);
                    // The box is modal and blocks whichever thread delivered the line until the
                    // user dismisses it.
                    MessageBox.Show(Form.ActiveForm, error, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
    }
}
