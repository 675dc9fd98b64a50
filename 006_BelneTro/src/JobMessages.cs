using System.Linq;

namespace BelneTro
{
    /// <summary>
    /// This class defines constants for the processing messages that come from
    /// the msagentsv.exe process.  These constants are used to make the processing 
    /// code more readable and easier to understand.
    /// </summary>
    class JobMessages
    {
        /// <summary>
        /// Every agent message must carry this key; messages without it are only logged.
        /// </summary>
        public const string JOB_TYPE_KEY = "<TYPE>";

        public const string JOB_TYPE_ATTRS = "ATTRS";
        public const string JOB_TYPE_STEP = "STEP";
        public const string JOB_TYPE_EXIT = "EXIT";

        /// <summary>
        /// Carries bookmarks and static images rather than a step.
        /// </summary>
        public const string JOB_TYPE_META_ATTRS = "META_ATTRS";
    }
}
