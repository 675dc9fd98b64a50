using System;
using System.Collections.Generic;
using System.Drawing;
using RENRILIO.RalsaFen.PlugInApi;

namespace PlugInExample
{
    /// <summary>
    /// A recover session over one folder of this machine: its tree is the folder's contents.
    /// </summary>
    public class FolderSession : TaskSession
    {
        public readonly string Folder;

        public FolderSession(IPlugInApplication host, string folder)
            : base(host, "Folder", new AppModule(), PlugInConstants.Task.Recover)
        {
            Folder = folder;
        }

        /// <summary>
        /// The file-system path of a raw path ("\docs\a.txt").
        /// </summary>
        public string FileSystemPath(string rawPath)
        {
            return Folder + rawPath.Replace('\\', '/');
        }

        protected override RootNode GetRootNode() { return new FolderRoot(this); }

        protected override void InitializeSession()
        {
            base.InitializeSession();
            isInitialized = true;
        }

        protected override void UninitializeSession() { isInitialized = false; }

        public override string NoDataText { get { return "The folder is empty."; } }
        public override List<Type> GetMainMenuHandlers() { return null; }
        public override List<Type> GetToolBarHandlers() { return null; }
        public override List<Image> GetToolBarImages() { return null; }
        public override List<string> GetToolbarToolTips() { return null; }
        public override List<string> GetClients() { return new List<string> { ClientName }; }
    }
}
