/*
 * A WinForms control that lists one page of a database's backup versions taken at or before a
 * chosen browse time, with buttons to page to older and newer times. LoadVersions asks the parent
 * form's data manager to load versions for the single selected database up to the picker's time,
 * and blocks until that finishes. GetVersionToDisplay fills the list from the database's Versions
 * and records the oldest shown time, which is where "Older" jumps next. A stack of earlier browse
 * times lets "Newer" walk back. Row selection is written onto the selected database and re-raised
 * as SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using RENRILIO.RalsaFen.PlugInUtility;


namespace NWSSMSAddinApp.Common.UI
{
    [DefaultEvent("SelectedIndexChanged")]
    public class RestoreDatabaseVersionList : UserControl
    {
        private Button btnBrowseNext;
        private Button btnVersions;
        private ListView lvVersions;
        private Button btnBrowsePrev;
        private DateTimePicker dtPickerBrowseDate;
        private Label label10;

        /// <summary>
        /// Set by every picker change, including the ones paging and SetBrowseDate make; nothing in
        /// this class resets it.
        /// </summary>
        public bool bDateChanged = false;

        /// <summary>
        /// Target time for the Older button: one unit before the oldest version on the current
        /// page, or the picker's value when the page is empty.
        /// </summary>
        private DateTime MinSqlVersionTime = DateTime.UtcNow;
        private DateTime MaxSqlVersionTime = DateTime.UtcNow;
        /// <summary>
        /// Browse times left behind by Older, popped by Newer; the Newer button is visible only
        /// while this holds entries.
        /// </summary>
        private Stack<DateTime> NewerDateTimes = new Stack<DateTime>();

        private IContainer components = null;

        public RestoreDatabaseVersionList()
        {
            InitializeComponent();
            this.dtPickerBrowseDate.CustomFormat = AbstractBackupRestoreControl.DateTimePickerFormat;
        }

        /// <summary>
        /// Keeps versions with backup time at or below the picker's time and takes the first
        /// pageSize of them in Versions order. Example: browse time 1000, versions at 1000, 900 and
        /// 800, pageSize 2: rows for 1000 and 900 are shown, and the Older target becomes 899.
        /// </summary>
        public void GetVersionToDisplay(NWSqlDatabase sqlDatabase, int pageSize, Func<NWSqlVersion, ListViewItem> createRow)
        {
            MaxSqlVersionTime = dtPickerBrowseDate.Value;
            MinSqlVersionTime = dtPickerBrowseDate.Value;

            // Converted to UTC first so the picker time is compared in the same unix time scale as
            // RalsafenBackupTime.
            long browseTime = NwTime.ConvertDateTimeToUnixTime(dtPickerBrowseDate.Value.ToUniversalTime());
            IEnumerable<NWSqlVersion> versions = sqlDatabase.Versions.Where(x => x.RalsafenBackupTime <= browseTime)
                .Take(pageSize);

            NWSqlVersion minVersion = versions.LastOrDefault();
            if (minVersion != null)
            {
                // Minus one so the next Older page starts strictly before this page's last row,
                // which would otherwise appear again.
                MinSqlVersionTime = NwTime.ConvertUnixTimeToDateTime(minVersion.RalsafenBackupTime - 1);
            }

            List<ListViewItem> items = versions.Select(x =>
            {
                ListViewItem lvItem = createRow(x);
                // The Tag carries the version so SelectedItems, FirstItem and the selection
                // handler can map a row back to its data.
                lvItem.Tag = x;
                return lvItem;
            }).ToList();

            lvVersions.Items.Clear();
            lvVersions.Items.AddRange(items.ToArray());
            lvVersions.SelectedIndices.Clear();

            if (sqlDatabase.SelectedSqlDatabaseVersionIndex >= 0)
            {
                // Rows were added in the same order as versions, so a position here is also the
                // row's index in the list.
                int selectedIndex = versions.ToList().IndexOf(sqlDatabase.SelectedSqlVersion);
                if (selectedIndex != -1)
                    lvVersions.SelectedIndices.Add(selectedIndex);
            }

            if (OnFinishedLoadingVersionsFromCache != null)
                OnFinishedLoadingVersionsFromCache(this, new NWSqlDatabaseEventArgs(sqlDatabase));
        }

        public void SetBrowseDate(DateTime date)
        {
            dtPickerBrowseDate.Value = date;
        }
        private void btnBrowsePrev_Click(object sender, EventArgs e)
        {
            // An empty page leaves MinSqlVersionTime equal to the picker's value, so no duplicate
            // time is pushed in that case.
            if (dtPickerBrowseDate.Value > MinSqlVersionTime)
            {
                NewerDateTimes.Push(dtPickerBrowseDate.Value);

            }
            dtPickerBrowseDate.Value = MinSqlVersionTime;
            if (NewerDateTimes.Count > 0)
            {
                btnBrowseNext.Visible = true;
            }
            btnVersions_Click(sender, e);
        }

        private void btnBrowseNext_Click(object sender, EventArgs e)
        {
            // Pop needs a non-empty stack; the button is hidden as soon as the stack empties.
            DateTime d = NewerDateTimes.Pop();
            if (NewerDateTimes.Count == 0)
            {
                btnBrowseNext.Visible = false;
            }
            dtPickerBrowseDate.Value = d;
            btnVersions_Click(sender, e);
        }

        private void btnVersions_Click(object sender, EventArgs e)
        {
            LoadVersions();
        }

        /// <summary>
        /// Acts only when exactly one database is selected; otherwise it does nothing.
        /// </summary>
        public void LoadVersions()
        {
            NWServer server = Utilities.GetSelectedServer();
            NWClientResource client = Utilities.GetSelectedClient();
            NWSqlInstance selectedSqlInstance = Utilities.GetSelectedSqlInstance();

            if (selectedSqlInstance != null && selectedSqlInstance.SelectedSqlDatabaseCount == 1)
            {
                NWSqlDatabase currentSqlDatabase = selectedSqlInstance == null ? null : selectedSqlInstance.SelectedSqlDatabase;
                if (currentSqlDatabase == null)
                    return;
                
                try
                {
                    // Raised before the server load starts, with the database being loaded as the
                    // argument.
                    if (OnLoadingVersionsFromServer != null)
                        OnLoadingVersionsFromServer(this, new NWSqlDatabaseEventArgs(currentSqlDatabase));
                    var t = (this.ParentForm as BasePluginMainForm).DataManager.LoadNWDatabaseVersions(server, client, selectedSqlInstance,
                        currentSqlDatabase, 
                        NwTime.ConvertDateTimeToUnixTime(dtPickerBrowseDate.Value.ToUniversalTime()));

                    // Blocks the calling thread until the load ends; a task failure arrives
                    // wrapped in an AggregateException, whose message is what the box below shows.
                    t.Wait();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(this, exc.Message, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }


        private void dtPickerBrowseDate_ValueChanged(object sender, EventArgs e)
        {
            bDateChanged = true;
        }

        public void Clear()
        {
            lvVersions.Items.Clear();
        }

        #region Control Properties
        [Category("Behavior")]
        [Localizable(true)]
        [MergableProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DescriptionAttribute("Columns")]
        [System.ComponentModel.Editor("System.Windows.Forms.Design.ColumnHeaderCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public ListView.ColumnHeaderCollection Columns
        {
            get
            {
                return lvVersions.Columns;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Count
        {
            get
            {
                return lvVersions.Items.Count;
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<NWSqlVersion> SelectedItems
        {
            get
            {
                // MultiSelect is off, so this list holds at most one version.
                return lvVersions.SelectedItems.Cast<ListViewItem>().Select(item => (NWSqlVersion)item.Tag).ToList();
            }
        }
 

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]        
        public NWSqlVersion FirstItem
        {
            get
            {
                // Null when the list is empty.
                return lvVersions.Items.Count == 0 ? null : (NWSqlVersion)lvVersions.Items[0].Tag;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // Control Events

        [Category("Behavior")]
        [DescriptionAttribute("OnLoadingVersions")]
        public event EventHandler OnLoadingVersionsFromServer;

        [Category("Behavior")]
        [DescriptionAttribute("OnFinishedLoadingVersionsFromCache")]
        public event EventHandler OnFinishedLoadingVersionsFromCache;
        #endregion

        #region Control Events

        /// <summary>
        /// Copies the chosen row's version onto the currently selected database, or sets its index
        /// to -1 when no row is selected, then forwards the event with the inner ListView as
        /// sender.
        /// </summary>
        private void lvVersions_SelectedIndexChanged(object sender, EventArgs e)
        {
            NWSqlDatabase db = Utilities.GetSelectedSqlDatabase();
            if (db != null)
            {
                if (lvVersions.SelectedIndices.Count > 0)
                {
                    ListViewItem lvItem = lvVersions.SelectedItems[0];
                    NWSqlVersion ver = lvItem.Tag as NWSqlVersion;
                    db.SelectedSqlVersion = ver;
                }
                else
                    db.SelectedSqlDatabaseVersionIndex = -1;
            }
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(sender, e);
        }

        [Category("Behavior")]
        [DescriptionAttribute("SelectedIndexChanged")]
        public event EventHandler SelectedIndexChanged;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the Newer button starts hidden until Older has pushed a time.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnBrowseNext = new Button();
            this.btnVersions = new Button();
            this.lvVersions = new ListView();
            this.btnBrowsePrev = new Button();
            this.dtPickerBrowseDate = new DateTimePicker();
            this.label10 = new Label();
            this.SuspendLayout();
            // 
            // btnBrowseNext
            // 
            this.btnBrowseNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnBrowseNext.Location = new Point(454, 270);
            this.btnBrowseNext.Margin = new Padding(0);
            this.btnBrowseNext.Name = "btnBrowseNext";
            this.btnBrowseNext.Size = new Size(75, 23);
            this.btnBrowseNext.TabIndex = 44;
            this.btnBrowseNext.Text = "Newer >>";
            this.btnBrowseNext.UseVisualStyleBackColor = true;
            this.btnBrowseNext.Visible = false;
            this.btnBrowseNext.Click += new EventHandler(this.btnBrowseNext_Click);
            // 
            // btnVersions
            // 
            this.btnVersions.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnVersions.Location = new Point(436, 1);
            this.btnVersions.Name = "btnVersions";
            this.btnVersions.Size = new Size(90, 20);
            this.btnVersions.TabIndex = 43;
            this.btnVersions.Text = "Show Versions";
            this.btnVersions.UseVisualStyleBackColor = true;
            this.btnVersions.Click += new EventHandler(this.btnVersions_Click);
            // 
            // lvVersions
            // 
            this.lvVersions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvVersions.FullRowSelect = true;
            this.lvVersions.GridLines = true;
            this.lvVersions.Location = new Point(3, 27);
            this.lvVersions.MultiSelect = false;
            this.lvVersions.Name = "lvVersions";
            this.lvVersions.Size = new Size(523, 240);
            this.lvVersions.TabIndex = 39;
            this.lvVersions.UseCompatibleStateImageBehavior = false;
            this.lvVersions.View = View.Details;
            this.lvVersions.SelectedIndexChanged += new EventHandler(this.lvVersions_SelectedIndexChanged);
            // 
            // btnBrowsePrev
            // 
            this.btnBrowsePrev.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnBrowsePrev.Location = new Point(0, 270);
            this.btnBrowsePrev.Margin = new Padding(0);
            this.btnBrowsePrev.Name = "btnBrowsePrev";
            this.btnBrowsePrev.Size = new Size(75, 23);
            this.btnBrowsePrev.TabIndex = 40;
            this.btnBrowsePrev.Text = "<< Older";
            this.btnBrowsePrev.UseVisualStyleBackColor = true;
            this.btnBrowsePrev.Click += new EventHandler(this.btnBrowsePrev_Click);
            // 
            // dtPickerBrowseDate
            // 
            this.dtPickerBrowseDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.dtPickerBrowseDate.Format = DateTimePickerFormat.Custom;
            this.dtPickerBrowseDate.Location = new Point(110, 1);
            this.dtPickerBrowseDate.Name = "dtPickerBrowseDate";
            this.dtPickerBrowseDate.Size = new Size(292, 20);
            this.dtPickerBrowseDate.TabIndex = 42;
            this.dtPickerBrowseDate.ValueChanged += new EventHandler(this.dtPickerBrowseDate_ValueChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(1, 5);
            this.label10.Name = "label10";
            this.label10.Size = new Size(67, 13);
            this.label10.TabIndex = 41;
            this.label10.Text = "Browse time:";
            // 
            // RestoreDatabaseVersionList
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnBrowseNext);
            this.Controls.Add(this.btnVersions);
            this.Controls.Add(this.lvVersions);
            this.Controls.Add(this.btnBrowsePrev);
            this.Controls.Add(this.dtPickerBrowseDate);
            this.Controls.Add(this.label10);
            this.Name = "RestoreDatabaseVersionList";
            this.Size = new Size(529, 293);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
