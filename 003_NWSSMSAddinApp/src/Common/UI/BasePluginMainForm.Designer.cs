using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.Common.UI
{
    public class BasePluginMainForm : Form
    {
        private StatusStrip statusStripDetails;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private LoggingMonitor loggingMonitor1;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel2;
        private TabControl tabMain;

        private UserControl usrCtrlBkup;
        private UserControl usrCtrlNormalRestore;
        private UserControl usrCtrlVolumeRestore;
        private UserControl usrCtrlTableRestore;
        private TableLayoutPanel tableLayoutPanel3;
        private Button btnCancel;
        private Button btnRun;
        private Button btnClose;

        private List<Tab> tabs = null;
        public List<Tab> Tabs { get { return tabs; } set { tabs = value; } }
        internal NWSSMSAddinApp.Common.BusinessLogic.SqlNWDataManager DataManager = null;
        private bool appCloseMenuEnabled = true;
        private System.ComponentModel.IContainer components = null;

        public BasePluginMainForm()
            : base()
        {
            InitializeComponent();
            DoOnCreating();
        }

        public void SetRunningState(bool bRunning)
        {
            btnRun.Enabled = !bRunning;
            btnCancel.Enabled = bRunning;
            EnableSystemCloseMenuItem(bRunning == false);
            appCloseMenuEnabled = !bRunning;
            btnClose.Enabled = !bRunning;
        }
        
        public void UpdateBtnCancelState(bool state)
        {
            btnCancel.Enabled = state;
        }


        protected void DoOnCreating()
        {
            string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string bribelixSpecificFolder = Path.Combine(applicationData, Constants.PATH_CACHE_FILE);
            Directory.CreateDirectory(bribelixSpecificFolder);
            string cacheFilePath = Path.Combine(bribelixSpecificFolder, Constants.DD_CACHE_FILE_NAME);
            this.DataManager = new NWSSMSAddinApp.Common.BusinessLogic.SqlNWDataManager(cacheFilePath);

            this.DataManager.OnStatus((msg =>
            {
                this.toolStripStatusLabel1.Text = msg;
            }));
            this.DataManager.Initialize();
        }

        protected void DoOnClosing()
        {
            if (this.loggingMonitor1.LoggingEnabled)
            {
                this.loggingMonitor1.LoggingEnabled = false;
            }

            if (DataManager != null)
            {
                DataManager.Dispose();
                DataManager = null;
            }
        }

        public AbstractBackupRestoreControl SelectedControl
        {
            get { return this.Tabs.ElementAt(this.tabMain.SelectedIndex).TabControl; }
        }

        private void PluginFormDDDirect_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!appCloseMenuEnabled && !this.btnCancel.Enabled)
            {
                MessageBox.Show(this, Resources.CancelNotAllowed, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
            else
            {
                if (!this.btnRun.Enabled && !this.ConfirmAndCancel(sender, e))
                {
                    e.Cancel = true;
                }
                else
                {
                    DoOnClosing();
                }
            }
        }

        private void EnableSystemCloseMenuItem(bool bEnabled)
        {
            IntPtr hMenu = NWInterop.GetSystemMenu(this.Handle, false);

            uint enableFlag = bEnabled ? NWInterop.MF_ENABLED : NWInterop.MF_GRAYED;
            NWInterop.EnableMenuItem(hMenu, NWInterop.SC_CLOSE, enableFlag);
        }

        private void PluginFormDDDirect_Load(object sender, EventArgs e)
        {
            // Create user controls based on Tab specifications given.
            
            int tabIndex = 0;
            tabMain.SelectedIndex = tabIndex;
            foreach (var tab in this.Tabs)
            {
                tab.TabControl.AutoSize = true;
                tab.TabControl.Dock = DockStyle.Fill;
                TabPage tp = new TabPage();
                tp.SuspendLayout();
                tp.Location = new System.Drawing.Point(4, 22);
                tp.Name = tab.name;
                tp.Padding = new System.Windows.Forms.Padding(3);
                tp.Size = new System.Drawing.Size(699, 597);
                tp.TabIndex = tabIndex++;
                tp.Text = tab.name;
                tp.UseVisualStyleBackColor = true;
                this.tabMain.Controls.Add(tp); // Add it
                tp.Controls.Add(tab.TabControl); // Add the usercontrol to the tab!
                tp.ResumeLayout(false);
                tp.PerformLayout();
            }
        }

        private void statusStripDetails_DoubleClick(object sender, EventArgs e)
        {
            loggingMonitor1.Visible = !loggingMonitor1.Visible;

            if (loggingMonitor1.Visible)
            {
                loggingMonitor1.BringToFront();
            }
            else
            {
                loggingMonitor1.SendToBack();
            }
        }

        #region "methods"
        public void DisableCancel()
        {
            this.btnCancel.Enabled = false;
        }
        #endregion

        #region "methods"
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnRun_Click(object sender, EventArgs e)
        {   
            this.SelectedControl.btnRun_Click(sender, e);   
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.btnCancel.Enabled = false;
            try
            {
                this.ConfirmAndCancel(sender, e);
            }
            finally
            {
                this.btnCancel.Enabled = true;
            }
        }

        public void updateBtnRunText(string text)
        {
            btnRun.Text = text;
        }

        public void EnableBackupRestoreTabs(bool enable)
        {
            usrCtrlBkup.Enabled = enable;
            usrCtrlNormalRestore.Enabled = enable;
        }

        private bool ConfirmAndCancel(object sender, EventArgs e)
        {
            bool confirmed = false;
            if (MessageBox.Show(this, Resources.CancelAsk, Program.MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                confirmed = true;
                this.SelectedControl.btnCancel_Click(sender, e);
            }
            return confirmed;
        }
        #endregion

        private void tabMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Program.LaunchAppMode == AppMode.VM)
            {
                if (this.tabMain.SelectedIndex == 2)
                {
                    this.SelectedControl.UpdateUI();
                }
                else
                {
                    this.btnRun.Text = "Run";
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.statusStripDetails = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.loggingMonitor1 = new LoggingMonitor();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnRun = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.usrCtrlBkup = new System.Windows.Forms.UserControl();
            this.usrCtrlNormalRestore = new System.Windows.Forms.UserControl();
            this.usrCtrlTableRestore = new System.Windows.Forms.UserControl();
            this.usrCtrlVolumeRestore = new System.Windows.Forms.UserControl();
            this.statusStripDetails.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStripDetails
            // 
            this.statusStripDetails.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStripDetails.Location = new System.Drawing.Point(0, 661);
            this.statusStripDetails.Name = "statusStripDetails";
            this.statusStripDetails.Size = new System.Drawing.Size(715, 22);
            this.statusStripDetails.TabIndex = 6;
            this.statusStripDetails.Text = "statusStrip1";
            this.statusStripDetails.DoubleClick += new System.EventHandler(this.statusStripDetails_DoubleClick);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // loggingMonitor1
            // 
            this.loggingMonitor1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.loggingMonitor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loggingMonitor1.Location = new System.Drawing.Point(0, 0);
            this.loggingMonitor1.LoggingEnabled = false;
            this.loggingMonitor1.Name = "loggingMonitor1";
            this.loggingMonitor1.Size = new System.Drawing.Size(715, 661);
            this.loggingMonitor1.TabIndex = 7;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 1;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(715, 661);
            this.tableLayoutPanel4.TabIndex = 8;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.tabMain, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(709, 625);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // tabMain
            // 
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Location = new System.Drawing.Point(1, 1);
            this.tabMain.Margin = new System.Windows.Forms.Padding(0);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(707, 623);
            this.tabMain.TabIndex = 3;
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 34F));
            this.tableLayoutPanel3.Controls.Add(this.btnCancel, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnRun, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnClose, 2, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(487, 631);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(228, 30);
            this.tableLayoutPanel3.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(78, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(69, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnRun
            // 
            this.btnRun.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnRun.Location = new System.Drawing.Point(6, 3);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(66, 23);
            this.btnRun.TabIndex = 0;
            this.btnRun.Text = "Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(153, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(72, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // usrCtrlBkup
            // 
            this.usrCtrlBkup.AutoSize = true;
            this.usrCtrlBkup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usrCtrlBkup.Location = new System.Drawing.Point(3, 3);
            this.usrCtrlBkup.Margin = new System.Windows.Forms.Padding(0);
            this.usrCtrlBkup.Name = "usrCtrlBkup";
            this.usrCtrlBkup.Size = new System.Drawing.Size(693, 591);
            this.usrCtrlBkup.TabIndex = 0;
            // 
            // usrCtrlNormalRestore
            // 
            this.usrCtrlNormalRestore.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usrCtrlNormalRestore.Location = new System.Drawing.Point(3, 3);
            this.usrCtrlNormalRestore.Name = "usrCtrlRestore";
            this.usrCtrlNormalRestore.Size = new System.Drawing.Size(186, 68);
            this.usrCtrlNormalRestore.TabIndex = 0;
            // 
            // usrCtrlTableRestore
            // 
            this.usrCtrlTableRestore.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usrCtrlTableRestore.Location = new System.Drawing.Point(3, 3);
            this.usrCtrlTableRestore.Name = "usrCtrlTableRestore";
            this.usrCtrlTableRestore.Size = new System.Drawing.Size(186, 68);
            this.usrCtrlTableRestore.TabIndex = 0;
            // 
            // usrCtrlVolumeRestore
            // 
            this.usrCtrlVolumeRestore.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usrCtrlVolumeRestore.Location = new System.Drawing.Point(3, 3);
            this.usrCtrlVolumeRestore.Name = "usrCtrlVolumeRestore";
            this.usrCtrlVolumeRestore.Size = new System.Drawing.Size(693, 591);
            this.usrCtrlVolumeRestore.TabIndex = 0;
            // 
            // BasePluginMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(715, 683);
            this.Controls.Add(this.tableLayoutPanel4);
            this.Controls.Add(this.loggingMonitor1);
            this.Controls.Add(this.statusStripDetails);
            this.Name = "BasePluginMainForm";
            this.Text = "BasePluginMainForm";
            this.Load += new System.EventHandler(this.PluginFormDDDirect_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PluginFormDDDirect_FormClosing);
            this.statusStripDetails.ResumeLayout(false);
            this.statusStripDetails.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
