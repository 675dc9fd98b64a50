/*
 * A user control for choosing how a restore runs. A combo box index selects one page of a
 * header-less tab control and is cast directly to Technology. Each input's change handler writes
 * its value to two places: UIPersistentStorage.Singleton.PPRestorePrefs, and a property the
 * hosting form reads back. In VMDirect mode, which must be set before Load, a third method is
 * added and locked in, and RestoreFromDD is forced to true. The property setters never write back
 * to the controls, so setting a property from outside leaves the visible fields unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
namespace NWSSMSAddinApp.ProtectPoint.UI
{
    public class RestoreMethodSelector : UserControl
    {
        #region Controls
        private System.Windows.Forms.Label lblRestoreMethod;
        private System.Windows.Forms.ComboBox cbRestoreMethod;
        private NWSSMSAddinApp.Common.UI.TabControlWithoutHeader tabControl2;
        private System.Windows.Forms.TabPage tabVMAXdevice;
        private System.Windows.Forms.TabPage tabDDdevice;
        private System.Windows.Forms.TabPage tabECDMdevice;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtDeviceGroup;
        private System.Windows.Forms.TextBox txtDevicePool;
        private System.Windows.Forms.Label lblDeviceGroup;
        private System.Windows.Forms.Label lblDevicePool;
        private System.Windows.Forms.TextBox txtStaticImagePoolDD;
        private System.Windows.Forms.Label lblStaticImagePoolDD;
        private System.Windows.Forms.TextBox txtVmaxStorageGroup;
        private System.Windows.Forms.Label label13;
        private ECDMSelector ecdmSelector1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkRestoreFromDD;
        private System.Windows.Forms.TextBox txtStaticImagePoolVmax;
        private System.Windows.Forms.Label lblStaticImagePoolVmax;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Variables
        private string deviceGroup;
        private string devicePool;
        /// <summary>
        /// Two text boxes, one on the DD page and one on the VMAX page, feed this field and the
        /// same preference, so the last one edited wins.
        /// </summary>
        private string staticImagePool;
        private string vmaxStorageGroup;
        private Technology technology;
        private bool restoreFromDD;
        private ECDMAppliance appliance;
        /// <summary>
        /// Read only in the Load handler, so it has no effect if it is set after the control has
        /// loaded.
        /// </summary>
        private bool inVMDirect = false;
        #endregion
        #region Constructor
        public RestoreMethodSelector()
        {
            InitializeComponent();
            // The SelectedIndexChanged handler is already wired by InitializeComponent. This
            // assignment therefore shows the VMAX page, stores index 0 in the preferences and sets
            // Technology to value 0.
            cbRestoreMethod.SelectedIndex = 0;

            // One tooltip serves both static image pool boxes.
            ToolTip toolTip1 = new ToolTip();
            toolTip1.SetToolTip(this.txtStaticImagePoolDD, Properties.Resources.UseStaticImagePoolTooltip);
            toolTip1.SetToolTip(this.txtStaticImagePoolVmax, Properties.Resources.UseStaticImagePoolTooltip);
        }
        #endregion

        #region Properties
        public string DeviceGroup
        {
            get { return deviceGroup; }
            set { deviceGroup = value; }
        }
        public string DevicePool
        {
            get { return devicePool; }
            set { devicePool = value ; }
        }
        public string StaticImagePool
        {
            get { return staticImagePool; }
            set { staticImagePool = value; }
        }
        public string VmaxStorageGroup
        {
            get { return vmaxStorageGroup; }
            set { vmaxStorageGroup = value; }
        }
        public Technology Technology
        {
            get { return technology; }
            set { technology = value; }
        }
        public bool RestoreFromDD
        {
            get { return restoreFromDD; }
            set { restoreFromDD = value; }
        }
        public ECDMAppliance Appliance
        {
            get { return appliance; }
            set { appliance = value; }
        }
        public bool isVMDirect
        {
            get { return inVMDirect; }
            set { inVMDirect = value; }
        }
        #endregion

        #region Public methods
        public void ChangeRestoreMethodLabel(String text)
        {
            this.lblRestoreMethod.Text = text;
        }
        /// <summary>
        /// Sets the inner selector rather than this.Appliance. The field changes only when the
        /// selector raises ApplianceUpdated.
        /// </summary>
        public void setAppliance(ECDMAppliance appliance)
        {
            this.ecdmSelector1.Appliance = appliance;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Runs once when the control first loads. It acts only in VMDirect mode.
        /// </summary>
        private void cbRestoreMethod_Load(object sender, EventArgs e)
        {
            if (isVMDirect)
            {
                enableVMDirect();
            }
        }
        private void cbRestoreMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps the combo index to a tab page: 0 is VMAX, 1 is DD, and 2 is eCDM. Any other
            // index throws, including -1 when the selection is cleared.
            switch (cbRestoreMethod.SelectedIndex)
            {
                case 0:
                    this.tabControl2.SelectedTab = this.tabVMAXdevice;
                    break;
                case 1:
                    this.tabControl2.SelectedTab = this.tabDDdevice;
                    break;
                case 2:
                    // Index 2 exists only after enableVMDirect adds the third item. Outside
                    // VMDirect mode the current page stays as it is.
                    if (isVMDirect)
                    this.tabControl2.SelectedTab = this.tabECDMdevice;
                    break;
                default:
                    throw new InvalidOperationException("Invalid index selected: " + cbRestoreMethod.SelectedIndex);
            }
            // Runs after the switch, so an invalid index throws before the preferences are
            // touched.
            UIPersistentStorage.Singleton.PPRestorePrefs.SelectedRestoreMethodIndex = cbRestoreMethod.SelectedIndex;
            // The cast assumes the Technology values line up with the combo order. For example,
            // index 1 ("Data Domain vdisk") becomes the Technology value 1.
            this.Technology = (Technology)cbRestoreMethod.SelectedIndex;
        }
        private void txtDevicePool_TextChanged(object sender, EventArgs e)
        {
            UIPersistentStorage.Singleton.PPRestorePrefs.DevicePool = txtDevicePool.Text;
            this.DevicePool = txtDevicePool.Text;
        }
        private void txtDeviceGroup_TextChanged(object sender, EventArgs e)
        {
            UIPersistentStorage.Singleton.PPRestorePrefs.DeviceGroup = txtDeviceGroup.Text;
            this.DeviceGroup = txtDeviceGroup.Text;
        }
        private void txtStaticImagePool_TextChanged(object sender, EventArgs e)
        {
            UIPersistentStorage.Singleton.PPRestorePrefs.StaticImagePool = txtStaticImagePoolDD.Text;
            this.StaticImagePool = txtStaticImagePoolDD.Text;
        }

        private void txtStaticImagePoolVmax_TextChanged(object sender, EventArgs e)
        {
            UIPersistentStorage.Singleton.PPRestorePrefs.StaticImagePool = txtStaticImagePoolVmax.Text;
            this.StaticImagePool = txtStaticImagePoolVmax.Text;
        }

        private void txtVmaxStorageGroup_TextChanged(object sender, EventArgs e)
        {
            UIPersistentStorage.Singleton.PPRestorePrefs.VmaxStorageGroup = txtVmaxStorageGroup.Text;
            this.VmaxStorageGroup = txtVmaxStorageGroup.Text;
        }
        private void ecdmSelector1_ApplianceUpdated(object sender, EventArgs e)
        {
            // Keeps the persisted appliance and the Appliance property in step with whatever the
            // inner selector reports.
            UIPersistentStorage.Singleton.PPRestorePrefs.ECDMAppliance = ecdmSelector1.Appliance;
            this.Appliance = ecdmSelector1.Appliance;
        }
        private void chkRestoreFromDD_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox is stored under the RestoreFromDDOnly preference and also sets the
            // RestoreFromDD property.
            UIPersistentStorage.Singleton.PPRestorePrefs.RestoreFromDDOnly = chkRestoreFromDD.Checked;
            this.RestoreFromDD = chkRestoreFromDD.Checked;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The order matters: adding the item first makes index 2 valid. Selecting it then runs the
        /// change handler, which shows the eCDM page and sets Technology to 2. Disabling the combo
        /// stops the user from switching away. RestoreFromDD is set directly, so neither the
        /// checkbox nor the preferences change.
        /// </summary>
        private void enableVMDirect()
        {
            cbRestoreMethod.Items.Add("PowerProtect Data Manager");
            cbRestoreMethod.SelectedIndex = 2;
            cbRestoreMethod.Enabled = false;
            this.RestoreFromDD = true;
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer's component container, then lets the base class dispose the child
        /// controls.
        /// </summary>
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
            this.lblRestoreMethod = new System.Windows.Forms.Label();
            this.cbRestoreMethod = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tabControl2 = new NWSSMSAddinApp.Common.UI.TabControlWithoutHeader();
            this.tabVMAXdevice = new System.Windows.Forms.TabPage();
            this.chkRestoreFromDD = new System.Windows.Forms.CheckBox();
            this.txtVmaxStorageGroup = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.tabDDdevice = new System.Windows.Forms.TabPage();
            this.txtDeviceGroup = new System.Windows.Forms.TextBox();
            this.txtDevicePool = new System.Windows.Forms.TextBox();
            this.lblDeviceGroup = new System.Windows.Forms.Label();
            this.lblDevicePool = new System.Windows.Forms.Label();
            this.txtStaticImagePoolDD = new System.Windows.Forms.TextBox();
            this.lblStaticImagePoolDD = new System.Windows.Forms.Label();
            this.tabECDMdevice = new System.Windows.Forms.TabPage();
            this.ecdmSelector1 = new ECDMSelector();
            this.label12 = new System.Windows.Forms.Label();
            this.lblStaticImagePoolVmax = new System.Windows.Forms.Label();
            this.txtStaticImagePoolVmax = new System.Windows.Forms.TextBox();
            this.tabControl2.SuspendLayout();
            this.tabVMAXdevice.SuspendLayout();
            this.tabDDdevice.SuspendLayout();
            this.tabECDMdevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblRestoreMethod
            // 
            this.lblRestoreMethod.AutoSize = true;
            this.lblRestoreMethod.Location = new System.Drawing.Point(9, 7);
            this.lblRestoreMethod.Name = "lblRestoreMethod";
            this.lblRestoreMethod.Size = new System.Drawing.Size(78, 15);
            this.lblRestoreMethod.TabIndex = 58;
            this.lblRestoreMethod.Text = "Restore with:";
            // 
            // cbRestoreMethod
            // 
            this.cbRestoreMethod.FormattingEnabled = true;
            this.cbRestoreMethod.Items.AddRange(new object[] {
            "FAST.X (VMAX only)",
            "Data Domain vdisk"});
            this.cbRestoreMethod.Location = new System.Drawing.Point(84, 4);
            this.cbRestoreMethod.Name = "cbRestoreMethod";
            this.cbRestoreMethod.Size = new System.Drawing.Size(175, 21);
            this.cbRestoreMethod.TabIndex = 57;
            this.cbRestoreMethod.SelectedIndexChanged += new System.EventHandler(this.cbRestoreMethod_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(6, 23);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(424, 134);
            this.groupBox1.TabIndex = 59;
            this.groupBox1.TabStop = false;
            // 
            // tabControl2
            // 
            this.tabControl2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl2.Controls.Add(this.tabVMAXdevice);
            this.tabControl2.Controls.Add(this.tabDDdevice);
            this.tabControl2.Controls.Add(this.tabECDMdevice);
            this.tabControl2.Location = new System.Drawing.Point(12, 36);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(402, 115);
            this.tabControl2.TabIndex = 56;
            // 
            // tabVMAXdevice
            // 
            this.tabVMAXdevice.Controls.Add(this.txtStaticImagePoolVmax);
            this.tabVMAXdevice.Controls.Add(this.lblStaticImagePoolVmax);
            this.tabVMAXdevice.Controls.Add(this.chkRestoreFromDD);
            this.tabVMAXdevice.Controls.Add(this.txtVmaxStorageGroup);
            this.tabVMAXdevice.Controls.Add(this.label13);
            this.tabVMAXdevice.Location = new System.Drawing.Point(4, 22);
            this.tabVMAXdevice.Name = "tabVMAXdevice";
            this.tabVMAXdevice.Padding = new System.Windows.Forms.Padding(3);
            this.tabVMAXdevice.Size = new System.Drawing.Size(394, 89);
            this.tabVMAXdevice.TabIndex = 0;
            this.tabVMAXdevice.Text = "VMAX Device";
            this.tabVMAXdevice.UseVisualStyleBackColor = true;
            // 
            // chkRestoreFromDD
            // 
            this.chkRestoreFromDD.AutoSize = true;
            this.chkRestoreFromDD.Location = new System.Drawing.Point(9, 66);
            this.chkRestoreFromDD.Name = "chkRestoreFromDD";
            this.chkRestoreFromDD.Size = new System.Drawing.Size(152, 19);
            this.chkRestoreFromDD.TabIndex = 16;
            this.chkRestoreFromDD.Text = "Ignore local snapshots";
            this.chkRestoreFromDD.UseVisualStyleBackColor = true;
            this.chkRestoreFromDD.CheckedChanged += new System.EventHandler(this.chkRestoreFromDD_CheckedChanged);
            // 
            // txtVmaxStorageGroup
            // 
            this.txtVmaxStorageGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVmaxStorageGroup.Location = new System.Drawing.Point(123, 6);
            this.txtVmaxStorageGroup.Name = "txtVmaxStorageGroup";
            this.txtVmaxStorageGroup.Size = new System.Drawing.Size(157, 20);
            this.txtVmaxStorageGroup.TabIndex = 4;
            this.txtVmaxStorageGroup.TextChanged += new System.EventHandler(this.txtVmaxStorageGroup_TextChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 9);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(90, 15);
            this.label13.TabIndex = 3;
            this.label13.Text = "Storage Group:";
            // 
            // tabDDdevice
            // 
            this.tabDDdevice.Controls.Add(this.txtDeviceGroup);
            this.tabDDdevice.Controls.Add(this.txtDevicePool);
            this.tabDDdevice.Controls.Add(this.lblDeviceGroup);
            this.tabDDdevice.Controls.Add(this.lblDevicePool);
            this.tabDDdevice.Controls.Add(this.txtStaticImagePoolDD);
            this.tabDDdevice.Controls.Add(this.lblStaticImagePoolDD);
            this.tabDDdevice.Location = new System.Drawing.Point(4, 22);
            this.tabDDdevice.Name = "tabDDdevice";
            this.tabDDdevice.Padding = new System.Windows.Forms.Padding(3);
            this.tabDDdevice.Size = new System.Drawing.Size(394, 89);
            this.tabDDdevice.TabIndex = 0;
            this.tabDDdevice.Text = "DD Device";
            this.tabDDdevice.UseVisualStyleBackColor = true;
            // 
            // txtDeviceGroup
            // 
            this.txtDeviceGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDeviceGroup.Location = new System.Drawing.Point(103, 39);
            this.txtDeviceGroup.Name = "txtDeviceGroup";
            this.txtDeviceGroup.Size = new System.Drawing.Size(175, 20);
            this.txtDeviceGroup.TabIndex = 57;
            this.txtDeviceGroup.TextChanged += new System.EventHandler(this.txtDeviceGroup_TextChanged);
            // 
            // txtDevicePool
            // 
            this.txtDevicePool.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDevicePool.Location = new System.Drawing.Point(103, 10);
            this.txtDevicePool.Name = "txtDevicePool";
            this.txtDevicePool.Size = new System.Drawing.Size(175, 20);
            this.txtDevicePool.TabIndex = 54;
            this.txtDevicePool.TextChanged += new System.EventHandler(this.txtDevicePool_TextChanged);
            // 
            // lblDeviceGroup
            // 
            this.lblDeviceGroup.AutoSize = true;
            this.lblDeviceGroup.Location = new System.Drawing.Point(4, 42);
            this.lblDeviceGroup.Name = "lblDeviceGroup";
            this.lblDeviceGroup.Size = new System.Drawing.Size(84, 15);
            this.lblDeviceGroup.TabIndex = 56;
            this.lblDeviceGroup.Text = "Device Group:";
            // 
            // lblDevicePool
            // 
            this.lblDevicePool.AutoSize = true;
            this.lblDevicePool.Location = new System.Drawing.Point(4, 13);
            this.lblDevicePool.Name = "lblDevicePool";
            this.lblDevicePool.Size = new System.Drawing.Size(75, 15);
            this.lblDevicePool.TabIndex = 55;
            this.lblDevicePool.Text = "Device Pool:";
            // 
            // txtStaticImagePoolDD
            // 
            this.txtStaticImagePoolDD.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStaticImagePoolDD.Location = new System.Drawing.Point(103, 65);
            this.txtStaticImagePoolDD.Name = "txtStaticImagePoolDD";
            this.txtStaticImagePoolDD.Size = new System.Drawing.Size(175, 20);
            this.txtStaticImagePoolDD.TabIndex = 59;
            this.txtStaticImagePoolDD.TextChanged += new System.EventHandler(this.txtStaticImagePool_TextChanged);
            // 
            // lblStaticImagePoolDD
            // 
            this.lblStaticImagePoolDD.AutoSize = true;
            this.lblStaticImagePoolDD.Location = new System.Drawing.Point(4, 68);
            this.lblStaticImagePoolDD.Name = "lblStaticImagePoolDD";
            this.lblStaticImagePoolDD.Size = new System.Drawing.Size(106, 15);
            this.lblStaticImagePoolDD.TabIndex = 58;
            this.lblStaticImagePoolDD.Text = "Static Image Pool:";
            // 
            // tabECDMdevice
            // 
            this.tabECDMdevice.Controls.Add(this.ecdmSelector1);
            this.tabECDMdevice.Controls.Add(this.label12);
            this.tabECDMdevice.Location = new System.Drawing.Point(4, 22);
            this.tabECDMdevice.Name = "tabECDMdevice";
            this.tabECDMdevice.Padding = new System.Windows.Forms.Padding(3);
            this.tabECDMdevice.Size = new System.Drawing.Size(394, 88);
            this.tabECDMdevice.TabIndex = 1;
            this.tabECDMdevice.Text = "eCDM Device";
            this.tabECDMdevice.UseVisualStyleBackColor = true;
            // 
            // ecdmSelector1
            // 
            this.ecdmSelector1.Location = new System.Drawing.Point(103, 13);
            this.ecdmSelector1.Name = "ecdmSelector1";
            this.ecdmSelector1.Size = new System.Drawing.Size(213, 21);
            this.ecdmSelector1.TabIndex = 53;
            this.ecdmSelector1.ApplianceUpdated += new System.EventHandler(this.ecdmSelector1_ApplianceUpdated);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(4, 17);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(92, 15);
            this.label12.TabIndex = 52;
            this.label12.Text = "Hostname or IP:";
            // 
            // lblStaticImagePoolVmax
            // 
            this.lblStaticImagePoolVmax.AutoSize = true;
            this.lblStaticImagePoolVmax.Location = new System.Drawing.Point(5, 40);
            this.lblStaticImagePoolVmax.Name = "lblStaticImagePoolVmax";
            this.lblStaticImagePoolVmax.Size = new System.Drawing.Size(106, 15);
            this.lblStaticImagePoolVmax.TabIndex = 17;
            this.lblStaticImagePoolVmax.Text = "Static Image Pool:";
            // 
            // txtStaticImagePoolVmax
            // 
            this.txtStaticImagePoolVmax.Location = new System.Drawing.Point(126, 39);
            this.txtStaticImagePoolVmax.Name = "txtStaticImagePoolVmax";
            this.txtStaticImagePoolVmax.Size = new System.Drawing.Size(230, 20);
            this.txtStaticImagePoolVmax.TabIndex = 18;
            this.txtStaticImagePoolVmax.TextChanged += new System.EventHandler(this.txtStaticImagePoolVmax_TextChanged);
            // 
            // RestoreMethodSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblRestoreMethod);
            this.Controls.Add(this.cbRestoreMethod);
            this.Controls.Add(this.tabControl2);
            this.Controls.Add(this.groupBox1);
            this.Name = "RestoreMethodSelector";
            this.Size = new System.Drawing.Size(443, 176);
            this.Load += new System.EventHandler(this.cbRestoreMethod_Load);
            this.tabControl2.ResumeLayout(false);
            this.tabVMAXdevice.ResumeLayout(false);
            this.tabVMAXdevice.PerformLayout();
            this.tabDDdevice.ResumeLayout(false);
            this.tabDDdevice.PerformLayout();
            this.tabECDMdevice.ResumeLayout(false);
            this.tabECDMdevice.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }

}
