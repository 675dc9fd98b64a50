using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace DNWSSMSAddinApp.Common.UI
{
    public class DDBMADataGridView : UserControl
    {
        private DataGridView gridView = new DataGridView();
        private int colChkIndex = 0; // Default to 0 -- override later if necc.

        public event DataGridViewDataErrorEventHandler DataError;
        public event EventHandler SelectionChanged;

        public CheckBox CheckBoxHeader { get; set; }
        public DataGridViewCell this[int col, int row] { get { return this.gridView[col, row]; } }
        public DataGridViewCell this[string columnName, int row] { get { return this.gridView[columnName, row]; } }
        public int RowCount { get { return this.gridView.RowCount; } }
        public DataGridViewRowCollection Rows { get { return this.gridView.Rows; } }
        public DataGridViewColumnCollection Columns { get { return this.gridView.Columns; } }
        public DataGridViewCellStyle DefaultCellStyle
        {
            get { return this.gridView.DefaultCellStyle; }
            set { this.gridView.DefaultCellStyle = value; }
        }
        public DataGridViewCellStyle ColumnHeadersDefaultCellStyle
        {
            get { return this.gridView.ColumnHeadersDefaultCellStyle; }
            set { this.gridView.ColumnHeadersDefaultCellStyle = value; }
        }

        public DataGridViewColumnHeadersHeightSizeMode ColumnHeadersHeightSizeMode
        {
            get { return this.gridView.ColumnHeadersHeightSizeMode; }
            set { this.gridView.ColumnHeadersHeightSizeMode = value; }
        }

        public DataGridViewEditMode EditMode
        {
            get { return this.gridView.EditMode; }
            set { this.gridView.EditMode = value; }
        }

        public DataGridViewAutoSizeRowsMode AutoSizeRowsMode
        {
            get { return this.gridView.AutoSizeRowsMode; }
            set { this.gridView.AutoSizeRowsMode = value; }
        }
        
        public DDBMADataGridView()
            : base()
        {
            //code moved from designer
            this.SuspendLayout();
            ((ISupportInitialize)(this.gridView)).BeginInit();
            // 
            // gridView
            // 
            this.gridView.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            this.gridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridView.Location = new Point(0, 0);
            this.gridView.Size = new Size(150, 150);
            this.gridView.TabIndex = 0;
            this.gridView.AllowUserToAddRows = false;
            this.gridView.AllowUserToDeleteRows = false;
            this.gridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.gridView.ColumnHeadersHeight = 24;
            this.gridView.MultiSelect = false;
            this.gridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridView.RowHeadersVisible = false;
            this.gridView.DataError += new DataGridViewDataErrorEventHandler(this.gridView_DataError);
            this.gridView.CellValueChanged += new DataGridViewCellEventHandler(gridView_CellValueChanged);
            this.Controls.Add(this.gridView);
            ((ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
            //end code move from designer
        }

        private void FireSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void gridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            this.FireSelectionChanged();
        }

        private void gridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (DataError != null)
            {
                DataError(this, e);
            }
        }

        #region datagridview methods
        public void Clear()
        {
            if (this.CheckBoxHeader != null)
            {
                this.CheckBoxHeader.Checked = false;
            }
            this.gridView.Rows.Clear();
        }
        public DataGridViewRow CreateRow(object[] columnData, object tag = null)
        {
            var row = new DataGridViewRow();
            row.CreateCells(this.gridView,columnData);
            row.Tag = tag;
            return row;
        }
        public void ClearSelection()
        {
            this.gridView.ClearSelection(); 
        }
        public void Sort(DataGridViewTextBoxColumn column, ListSortDirection direction)
        {
            this.gridView.Sort(column, direction);
        }
        #endregion

        // special methods for the checkbox header to handle the "select all" requirement on heterogeneous datagridviews
        public void EnableCheckboxHeader(DataGridViewCheckBoxColumn checkboxColumn)
        {
            colChkIndex = checkboxColumn.Index;
            this.gridView.Columns[colChkIndex].Width = 60;
            Rectangle headerCellLocation = this.gridView.GetCellDisplayRectangle(colChkIndex, -1, false);
            this.CheckBoxHeader = new CheckBox();

            this.CheckBoxHeader.Location = new Point(0, 0);
            this.CheckBoxHeader.Name = "chkBoxHeader";
            this.CheckBoxHeader.Size = new Size(18, 18);
            this.CheckBoxHeader.TabIndex = 0;
            this.CheckBoxHeader.CheckedChanged += new EventHandler(SelectAllHeaderChanged);
            this.CheckBoxHeader.Location = new Point(headerCellLocation.Location.X + 22, headerCellLocation.Location.Y + 2);
            this.CheckBoxHeader.Enabled = false;//set it to disabled since grid may be empty
            this.CheckBoxHeader.Visible = checkboxColumn.Visible;
            this.gridView.Controls.Add(this.CheckBoxHeader);

            this.gridView.CellValueChanged += new DataGridViewCellEventHandler(UpdateSelectAllHeader);
            this.gridView.CurrentCellDirtyStateChanged += new EventHandler(CurrentCellDirtyStateChangedHandler);
            this.gridView.ColumnStateChanged += new DataGridViewColumnStateChangedEventHandler(ColumnStateChangedHandler);
            this.gridView.Rows.CollectionChanged += new CollectionChangeEventHandler(Rows_CollectionChanged);
        }

        private void Rows_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            this.CheckBoxHeader.Enabled = this.gridView.RowCount > 0;
        }

        private void ColumnStateChangedHandler(object sender, DataGridViewColumnStateChangedEventArgs e)
        {
            if (e.Column.Index != this.colChkIndex)
                return;

            switch (e.StateChanged)
            {
                case DataGridViewElementStates.Visible:
                    this.CheckBoxHeader.Visible = e.Column.Visible;
                    break;
                case DataGridViewElementStates.ReadOnly:
                    this.CheckBoxHeader.Enabled = !e.Column.ReadOnly;
                    break;
            }
        }

        private void CurrentCellDirtyStateChangedHandler(object sender, EventArgs e)
        {
            if (this.gridView.IsCurrentCellDirty)
            {
                this.gridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void UpdateSelectAllHeader(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == colChkIndex)
            {
                this.CheckBoxHeader.CheckedChanged -= new EventHandler(SelectAllHeaderChanged);
                this.CheckBoxHeader.Checked = this.CheckedRowCount == this.gridView.RowCount;
                this.CheckBoxHeader.CheckedChanged += new EventHandler(SelectAllHeaderChanged);
            }
        }

        private void SelectAllHeaderChanged(object sender, EventArgs e)
        {
            
            bool isChecked = this.CheckBoxHeader.Checked;
            
            if (this.gridView.CurrentCell != null)
            {
                this.gridView.BeginEdit(true);
            }

            this.gridView.CellValueChanged -= new DataGridViewCellEventHandler(gridView_CellValueChanged);

            foreach (DataGridViewRow row in this.gridView.Rows)
            {
                row.Cells[colChkIndex].Value = isChecked;
            }

            this.gridView.CellValueChanged += new DataGridViewCellEventHandler(gridView_CellValueChanged);
            this.FireSelectionChanged();

            this.gridView.EndEdit();
        }


        public int CheckedRowCount
        {
            get
            {
                int cnt = 0;
                DataGridViewCheckBoxCell chkCell;
                foreach (DataGridViewRow row in this.gridView.Rows)
                {
                    chkCell = (DataGridViewCheckBoxCell)row.Cells[colChkIndex];
                    if ((bool)chkCell.Value)
                        cnt++;
                }

                return cnt;
            }
        }

        public int GetFirstCheckedRowIndex()
        {
            int i = 0;
            DataGridViewCheckBoxCell chkCell;
            foreach (DataGridViewRow row in this.gridView.Rows)
            {
                chkCell = (DataGridViewCheckBoxCell)row.Cells[colChkIndex];
                if ((bool)chkCell.Value)
                    break;
                else
                    i++;
            }
            return i;
        }

        public DataGridViewRow GetFirstCheckedRow()
        {
            DataGridViewRow row = null;
            DataGridViewCheckBoxCell chkCell;
            foreach (DataGridViewRow tmpRow in this.gridView.Rows)
            {
                chkCell = (DataGridViewCheckBoxCell)tmpRow.Cells[colChkIndex];
                if ((bool)chkCell.Value)
                {
                    row = tmpRow;
                    break;
                }
            }
            return row;
        }

        public List<DataGridViewRow> GetAllCheckedRows()
        {
            List<DataGridViewRow> list = new List<DataGridViewRow>();
            DataGridViewCheckBoxCell chkCell;
            foreach (DataGridViewRow tmpRow in this.gridView.Rows)
            {
                chkCell = (DataGridViewCheckBoxCell)(tmpRow.Cells[colChkIndex]);
                if ((bool)chkCell.Value)
                {
                    list.Add(tmpRow);
                }
            }
            return list;
        }

    }
}
