/*
 * An abstract base for list view columns that draw their own cells and report clicks. Subclasses
 * implement Draw. Font and ListView come from Extender and are null until an extender is assigned
 * through the protected internal setter. MouseClick wraps the click, item and subitem in a
 * ListViewColumnMouseEventArgs for Click subscribers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.UI
{
    public abstract class ListViewColumn
    {
        public event EventHandler<ListViewColumnMouseEventArgs> Click;

        /// <summary>
        /// A negative index throws ArgumentException; zero is accepted.
        /// </summary>
        protected ListViewColumn(int columnIndex)
        {
            if (columnIndex < 0)
                throw new ArgumentException(null, "columnIndex");

            this.ColumnIndex = columnIndex;
        }

        public virtual ListViewExtender Extender { get; protected internal set; }

        public int ColumnIndex { get; private set; }

        public virtual Font Font
        {
            get { return this.Extender == null ? null : this.Extender.Font; }
        }

        public ListView ListView
        {
            get { return this.Extender == null ? null : this.Extender.ListView; }
        }

        public abstract void Draw(DrawListViewSubItemEventArgs e);

        public virtual void MouseClick(MouseEventArgs e, ListViewItem item, ListViewItem.ListViewSubItem subItem)
        {
            var handler = this.Click;
            if (handler != null)
            {
                handler(this, new ListViewColumnMouseEventArgs(e, item, subItem));
            }
        }

        /// <summary>
        /// Repaints only the subitem's rectangle and does nothing while no extender is attached.
        /// </summary>
        public virtual void Invalidate(ListViewItem item, ListViewItem.ListViewSubItem subItem)
        {
            if (this.Extender != null)
            {
                this.Extender.ListView.Invalidate(subItem.Bounds);
            }
        }
    }


    /// <summary>
    /// Copies the button, click count, coordinates and wheel delta from the original event and adds
    /// the clicked item and subitem.
    /// </summary>
    public class ListViewColumnMouseEventArgs : MouseEventArgs
    {
        public ListViewColumnMouseEventArgs(MouseEventArgs e,
                                           ListViewItem item,
                                           ListViewItem.ListViewSubItem subItem)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            this.Item = item;
            this.SubItem = subItem;
        }

        public ListViewItem Item { get; private set; }
        public ListViewItem.ListViewSubItem SubItem { get; private set; }
    }
}
