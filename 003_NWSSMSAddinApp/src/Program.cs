namespace NWSSMSAddinApp
{
    /// <summary>
    /// The program's launch settings: the mode it was started in and the caption of its message boxes.
    /// </summary>
    internal static class Program
    {
        public static AppMode LaunchAppMode = AppMode.DD;

        public static string MessageBoxCaption
        {
            get { return Properties.Resources.DDBMA_MessageBoxCaption; }
        }
    }
}
