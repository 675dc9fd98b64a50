using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace NWSSMSAddinApp.Common.UI
{
    [System.ComponentModel.DefaultEvent("TimelineClicked")]
    public class RestoreTime : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnRetoreTimeSlider;
        private System.Windows.Forms.TextBox txtRestoreTime;

        public RestoreTime()
        {
            InitializeComponent();

            this.PointInTime = null;
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Nullable<DateTime> PointInTime
        {
            get
            {
                return (Nullable<DateTime>)txtRestoreTime.Tag;
            }
            set
            {
                if (value == null)
                    txtRestoreTime.Text = String.Empty;
                else
                    txtRestoreTime.Text = value.ToString();
                txtRestoreTime.Tag = value;
            }
        }

        public event EventHandler TimelineClicked;

        private void btnRetoreTimeSlider_Click(object sender, EventArgs e)
        {
            if (TimelineClicked != null)
                TimelineClicked(this, EventArgs.Empty);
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
            this.btnRetoreTimeSlider = new System.Windows.Forms.Button();
            this.txtRestoreTime = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnRetoreTimeSlider
            // 
            this.btnRetoreTimeSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRetoreTimeSlider.Location = new System.Drawing.Point(248, 0);
            this.btnRetoreTimeSlider.Name = "btnRetoreTimeSlider";
            this.btnRetoreTimeSlider.Size = new System.Drawing.Size(56, 20);
            this.btnRetoreTimeSlider.TabIndex = 32;
            this.btnRetoreTimeSlider.Text = "Timeline";
            this.btnRetoreTimeSlider.UseVisualStyleBackColor = true;
            this.btnRetoreTimeSlider.Click += new System.EventHandler(this.btnRetoreTimeSlider_Click);
            // 
            // txtRestoreTime
            // 
            this.txtRestoreTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRestoreTime.Enabled = false;
            this.txtRestoreTime.Location = new System.Drawing.Point(0, 0);
            this.txtRestoreTime.Name = "txtRestoreTime";
            this.txtRestoreTime.ReadOnly = true;
            this.txtRestoreTime.Size = new System.Drawing.Size(242, 20);
            this.txtRestoreTime.TabIndex = 33;
            // 
            // RestoreTime
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtRestoreTime);
            this.Controls.Add(this.btnRetoreTimeSlider);
            this.Name = "RestoreTime";
            this.Size = new System.Drawing.Size(304, 21);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
