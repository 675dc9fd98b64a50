#region TltEM_ConfigEM_Plugin

#region NAVIGATION
/****
****@ <-- search for this to navigate and view information
****
**** Quickmarks 
****  [SN] Summary
****  [IN] Includes
****  [DD] Module defined data declarations
****  [FD] Function declarations
****
**** Outline - open with outline view for relatively quick navigation
****
****  [IN] INCLUDES
****  [DD] DATA DECLARATIONS
****  [CC] CLASSES
****       Classes with member functions [CF]
****
***/
#endregion
#endregion
// **************************************************************** [IN] INCLUDES

using System;

namespace UserConfigUI
{
    partial class FormValidate
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button ExitBtn;
        private System.Windows.Forms.Button ValidateBtn;
        private System.Windows.Forms.TextBox UserNameTb;
        private System.Windows.Forms.Label UserNameLabel;
        private System.Windows.Forms.Button BackBtn;
        private System.Windows.Forms.TextBox PasswordTb;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.RichTextBox ResultsTb;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormValidate));
            this.ExitBtn = new System.Windows.Forms.Button();
            this.ValidateBtn = new System.Windows.Forms.Button();
            this.UserNameTb = new System.Windows.Forms.TextBox();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.BackBtn = new System.Windows.Forms.Button();
            this.PasswordTb = new System.Windows.Forms.TextBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.ResultsTb = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // ExitBtn
            // 
            this.ExitBtn.Location = new System.Drawing.Point(280, 114);
            this.ExitBtn.Name = "ExitBtn";
            this.ExitBtn.Size = new System.Drawing.Size(75, 23);
            this.ExitBtn.TabIndex = 6;
            this.ExitBtn.Text = "<E&xit>";
            this.ExitBtn.UseVisualStyleBackColor = true;
            this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // ValidateBtn
            // 
            this.ValidateBtn.Enabled = false;
            this.ValidateBtn.Location = new System.Drawing.Point(36, 114);
            this.ValidateBtn.Name = "ValidateBtn";
            this.ValidateBtn.Size = new System.Drawing.Size(75, 23);
            this.ValidateBtn.TabIndex = 4;
            this.ValidateBtn.Text = "<&Validate User>";
            this.ValidateBtn.UseVisualStyleBackColor = true;
            this.ValidateBtn.Click += new System.EventHandler(this.ValidateBtn_Click);
            // 
            // UserNameTb
            // 
            this.UserNameTb.Location = new System.Drawing.Point(36, 30);
            this.UserNameTb.Name = "UserNameTb";
            this.UserNameTb.Size = new System.Drawing.Size(213, 20);
            this.UserNameTb.TabIndex = 1;
            this.UserNameTb.TextChanged += new System.EventHandler(this.UserNameTb_TextChanged);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.AutoSize = true;
            this.UserNameLabel.Location = new System.Drawing.Point(33, 13);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(72, 13);
            this.UserNameLabel.TabIndex = 0;
            this.UserNameLabel.Text = "<&User Name>";
            // 
            // BackBtn
            // 
            this.BackBtn.Location = new System.Drawing.Point(158, 114);
            this.BackBtn.Name = "BackBtn";
            this.BackBtn.Size = new System.Drawing.Size(75, 23);
            this.BackBtn.TabIndex = 5;
            this.BackBtn.Text = "<&Back>";
            this.BackBtn.UseVisualStyleBackColor = true;
            this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
            // 
            // PasswordTb
            // 
            this.PasswordTb.Location = new System.Drawing.Point(36, 75);
            this.PasswordTb.Name = "PasswordTb";
            this.PasswordTb.PasswordChar = '*';
            this.PasswordTb.Size = new System.Drawing.Size(213, 20);
            this.PasswordTb.TabIndex = 3;
            this.PasswordTb.TextChanged += new System.EventHandler(this.PasswordTb_TextChanged);
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new System.Drawing.Point(33, 58);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(65, 13);
            this.PasswordLabel.TabIndex = 2;
            this.PasswordLabel.Text = "<&Password>";
            // 
            // ResultsTb
            // 
            this.ResultsTb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ResultsTb.BackColor = System.Drawing.SystemColors.Window;
            this.ResultsTb.Location = new System.Drawing.Point(36, 156);
            this.ResultsTb.Name = "ResultsTb";
            this.ResultsTb.ReadOnly = true;
            this.ResultsTb.Size = new System.Drawing.Size(320, 392);
            this.ResultsTb.TabIndex = 7;
            this.ResultsTb.Text = "";
            // 
            // FormValidate
            // 
            this.AcceptButton = this.ValidateBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 573);
            this.Controls.Add(this.ResultsTb);
            this.Controls.Add(this.PasswordTb);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.BackBtn);
            this.Controls.Add(this.ExitBtn);
            this.Controls.Add(this.ValidateBtn);
            this.Controls.Add(this.UserNameTb);
            this.Controls.Add(this.UserNameLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(400, 250);
            this.Name = "FormValidate";
            this.Text = "<App Title - Validate user>";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormValidate_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
