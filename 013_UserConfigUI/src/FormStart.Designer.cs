namespace UserConfigUI
{
    partial class FormStart
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStart));
            this.ExitBtn = new System.Windows.Forms.Button();
            this.ValidateUserBtn = new System.Windows.Forms.Button();
            this.DebugIndicatorTb = new System.Windows.Forms.TextBox();
            this.InfoLabel1 = new System.Windows.Forms.Label();
            this.InfoLabel2 = new System.Windows.Forms.Label();
            this.UpdateAdminBtn = new System.Windows.Forms.Button();
            this.ConfigureAdminBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ExitBtn
            // 
            this.ExitBtn.Location = new System.Drawing.Point(291, 167);
            this.ExitBtn.Name = "ExitBtn";
            this.ExitBtn.Size = new System.Drawing.Size(75, 23);
            this.ExitBtn.TabIndex = 5;
            this.ExitBtn.Text = "<E&xit>";
            this.ExitBtn.UseVisualStyleBackColor = true;
            this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // ValidateUserBtn
            // 
            this.ValidateUserBtn.Location = new System.Drawing.Point(26, 144);
            this.ValidateUserBtn.Name = "ValidateUserBtn";
            this.ValidateUserBtn.Size = new System.Drawing.Size(150, 46);
            this.ValidateUserBtn.TabIndex = 4;
            this.ValidateUserBtn.Text = "<&Validate an existing user>";
            this.ValidateUserBtn.UseVisualStyleBackColor = true;
            this.ValidateUserBtn.Click += new System.EventHandler(this.ValidateUserBtn_Click);
            // 
            // DebugIndicatorTb
            // 
            this.DebugIndicatorTb.BackColor = System.Drawing.SystemColors.Control;
            this.DebugIndicatorTb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DebugIndicatorTb.Enabled = false;
            this.DebugIndicatorTb.Location = new System.Drawing.Point(12, 236);
            this.DebugIndicatorTb.Name = "DebugIndicatorTb";
            this.DebugIndicatorTb.Size = new System.Drawing.Size(14, 13);
            this.DebugIndicatorTb.TabIndex = 6;
            // 
            // InfoLabel1
            // 
            this.InfoLabel1.AutoSize = true;
            this.InfoLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InfoLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.InfoLabel1.Location = new System.Drawing.Point(89, 19);
            this.InfoLabel1.Name = "InfoLabel1";
            this.InfoLabel1.Size = new System.Drawing.Size(81, 13);
            this.InfoLabel1.TabIndex = 0;
            this.InfoLabel1.Text = "<InfoLabel1>";
            // 
            // InfoLabel2
            // 
            this.InfoLabel2.AutoSize = true;
            this.InfoLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InfoLabel2.Location = new System.Drawing.Point(89, 46);
            this.InfoLabel2.Name = "InfoLabel2";
            this.InfoLabel2.Size = new System.Drawing.Size(81, 13);
            this.InfoLabel2.TabIndex = 1;
            this.InfoLabel2.Text = "<InfoLabel2>";
            // 
            // UpdateAdminBtn
            // 
            this.UpdateAdminBtn.Location = new System.Drawing.Point(216, 80);
            this.UpdateAdminBtn.Name = "UpdateAdminBtn";
            this.UpdateAdminBtn.Size = new System.Drawing.Size(150, 46);
            this.UpdateAdminBtn.TabIndex = 3;
            this.UpdateAdminBtn.Text = "<&Update Admin>";
            this.UpdateAdminBtn.UseVisualStyleBackColor = true;
            this.UpdateAdminBtn.Click += new System.EventHandler(this.UpdateAdminBtn_Click);
            // 
            // ConfigureAdminBtn
            // 
            this.ConfigureAdminBtn.Location = new System.Drawing.Point(26, 80);
            this.ConfigureAdminBtn.Name = "ConfigureAdminBtn";
            this.ConfigureAdminBtn.Size = new System.Drawing.Size(150, 46);
            this.ConfigureAdminBtn.TabIndex = 2;
            this.ConfigureAdminBtn.Text = "<&Configure Admin User>";
            this.ConfigureAdminBtn.UseVisualStyleBackColor = true;
            this.ConfigureAdminBtn.Click += new System.EventHandler(this.ConfigureAdminBtn_Click);
            // 
            // FormStart
            // 
            this.AcceptButton = this.ConfigureAdminBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 212);
            this.Controls.Add(this.ConfigureAdminBtn);
            this.Controls.Add(this.UpdateAdminBtn);
            this.Controls.Add(this.InfoLabel2);
            this.Controls.Add(this.InfoLabel1);
            this.Controls.Add(this.DebugIndicatorTb);
            this.Controls.Add(this.ValidateUserBtn);
            this.Controls.Add(this.ExitBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormStart";
            this.Text = "<App Title>";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormStartClosing);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.FormStart_KeyUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button ExitBtn;
        private System.Windows.Forms.Button ValidateUserBtn;
        private System.Windows.Forms.TextBox DebugIndicatorTb;
        private System.Windows.Forms.Label InfoLabel1;
        private System.Windows.Forms.Label InfoLabel2;
        private System.Windows.Forms.Button UpdateAdminBtn;
        private System.Windows.Forms.Button ConfigureAdminBtn;
    }
}
