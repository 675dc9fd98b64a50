using System;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// A command the host offers for the selected node (menu item or button) and runs on the UI
    /// thread: the host hooks Callback to the item's Click event.
    /// </summary>
    public abstract class NonThreadEventHandler
    {
        protected TaskSession taskSession;
        protected ISelectionManager selectionManager;

        public NonThreadEventHandler(string name, object image, int imageIndex, int position,
            TaskSession taskSession, ISelectionManager selectionManager)
        {
            Name = name;
            Image = image;
            ImageIndex = imageIndex;
            Position = position;
            this.taskSession = taskSession;
            this.selectionManager = selectionManager;
        }

        public string Name { get; private set; }
        public object Image { get; private set; }
        public int ImageIndex { get; private set; }
        public int Position { get; private set; }

        /// <summary>
        /// The node the command works on: the current selection.
        /// </summary>
        public DataNode Node { get { return selectionManager.getSelection(); } }

        public EventHandler Callback { get { return TaskCallback; } }

        protected virtual void TaskCallback(object sender, EventArgs e)
        {
        }
    }
}
