namespace UserConfigUI
{
    partial class FormUpdateAdmin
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
            this.RegisteredUserTb = new System.Windows.Forms.TextBox();
            this.ResultsTb = new System.Windows.Forms.RichTextBox();
            this.Password_1_Tb = new System.Windows.Forms.TextBox();
            this.Password_1_Label = new System.Windows.Forms.Label();
            this.Password_2_Tb = new System.Windows.Forms.TextBox();
            this.Password_2_Label = new System.Windows.Forms.Label();
            this.Password_3_Tb = new System.Windows.Forms.TextBox();
            this.Password_3_Label = new System.Windows.Forms.Label();
            this.UpdateAdminBtn = new System.Windows.Forms.Button();
            this.BackBtn = new System.Windows.Forms.Button();
            this.ExitBtn = new System.Windows.Forms.Button();
            this.RegisteredUserLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // RegisteredUserTb
            // 
            this.RegisteredUserTb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.RegisteredUserTb.Enabled = false;
            this.RegisteredUserTb.Location = new System.Drawing.Point(22, 29);
            this.RegisteredUserTb.Name = "RegisteredUserTb";
            this.RegisteredUserTb.ReadOnly = true;
            this.RegisteredUserTb.Size = new System.Drawing.Size(348, 20);
            this.RegisteredUserTb.TabIndex = 2;
            this.RegisteredUserTb.TabStop = false;
            // 
            // ResultsTb
            // 
            this.ResultsTb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ResultsTb.BackColor = System.Drawing.SystemColors.Window;
            this.ResultsTb.Location = new System.Drawing.Point(21, 220);
            this.ResultsTb.Name = "ResultsTb";
            this.ResultsTb.ReadOnly = true;
            this.ResultsTb.Size = new System.Drawing.Size(350, 328);
            this.ResultsTb.TabIndex = 13;
            this.ResultsTb.TabStop = false;
            this.ResultsTb.Text = "";
            // 
            // Password_1_Tb
            // 
            this.Password_1_Tb.Location = new System.Drawing.Point(22, 84);
            this.Password_1_Tb.Name = "Password_1_Tb";
            this.Password_1_Tb.PasswordChar = '*';
            this.Password_1_Tb.Size = new System.Drawing.Size(224, 20);
            this.Password_1_Tb.TabIndex = 8;
            this.Password_1_Tb.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // Password_1_Label
            // 
            this.Password_1_Label.AutoSize = true;
            this.Password_1_Label.Location = new System.Drawing.Point(22, 64);
            this.Password_1_Label.Name = "Password_1_Label";
            this.Password_1_Label.Size = new System.Drawing.Size(145, 13);
            this.Password_1_Label.TabIndex = 7;
            this.Password_1_Label.Text = "<Password or Old Password>";
            // 
            // Password_2_Tb
            // 
            this.Password_2_Tb.Location = new System.Drawing.Point(22, 131);
            this.Password_2_Tb.Name = "Password_2_Tb";
            this.Password_2_Tb.PasswordChar = '*';
            this.Password_2_Tb.Size = new System.Drawing.Size(224, 20);
            this.Password_2_Tb.TabIndex = 10;
            this.Password_2_Tb.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // Password_2_Label
            // 
            this.Password_2_Label.AutoSize = true;
            this.Password_2_Label.Location = new System.Drawing.Point(22, 111);
            this.Password_2_Label.Name = "Password_2_Label";
            this.Password_2_Label.Size = new System.Drawing.Size(140, 13);
            this.Password_2_Label.TabIndex = 9;
            this.Password_2_Label.Text = "<Confirm or New Password>";
            // 
            // Password_3_Tb
            // 
            this.Password_3_Tb.Location = new System.Drawing.Point(22, 178);
            this.Password_3_Tb.Name = "Password_3_Tb";
            this.Password_3_Tb.PasswordChar = '*';
            this.Password_3_Tb.Size = new System.Drawing.Size(224, 20);
            this.Password_3_Tb.TabIndex = 12;
            this.Password_3_Tb.TextChanged += new System.EventHandler(this.HandleTextChanged);
            // 
            // Password_3_Label
            // 
            this.Password_3_Label.AutoSize = true;
            this.Password_3_Label.Location = new System.Drawing.Point(22, 158);
            this.Password_3_Label.Name = "Password_3_Label";
            this.Password_3_Label.Size = new System.Drawing.Size(128, 13);
            this.Password_3_Label.TabIndex = 11;
            this.Password_3_Label.Text = "<Confirm New Password>";
            // 
            // UpdateAdminBtn
            // 
            this.UpdateAdminBtn.Location = new System.Drawing.Point(289, 80);
            this.UpdateAdminBtn.Name = "UpdateAdminBtn";
            this.UpdateAdminBtn.Size = new System.Drawing.Size(75, 23);
            this.UpdateAdminBtn.TabIndex = 14;
            this.UpdateAdminBtn.Text = "<&Register>";
            this.UpdateAdminBtn.UseVisualStyleBackColor = true;
            this.UpdateAdminBtn.Click += new System.EventHandler(this.UpdateAdminBtn_Click);
            // 
            // BackBtn
            // 
            this.BackBtn.Location = new System.Drawing.Point(290, 126);
            this.BackBtn.Name = "BackBtn";
            this.BackBtn.Size = new System.Drawing.Size(75, 23);
            this.BackBtn.TabIndex = 15;
            this.BackBtn.Text = "<&Back>";
            this.BackBtn.UseVisualStyleBackColor = true;
            this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
            // 
            // ExitBtn
            // 
            this.ExitBtn.Location = new System.Drawing.Point(289, 176);
            this.ExitBtn.Name = "ExitBtn";
            this.ExitBtn.Size = new System.Drawing.Size(75, 23);
            this.ExitBtn.TabIndex = 16;
            this.ExitBtn.Text = "<E&xit>";
            this.ExitBtn.UseVisualStyleBackColor = true;
            this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // RegisteredUserLabel
            // 
            this.RegisteredUserLabel.AutoSize = true;
            this.RegisteredUserLabel.Location = new System.Drawing.Point(22, 9);
            this.RegisteredUserLabel.Name = "RegisteredUserLabel";
            this.RegisteredUserLabel.Size = new System.Drawing.Size(93, 13);
            this.RegisteredUserLabel.TabIndex = 1;
            this.RegisteredUserLabel.Text = "<Registered user>";
            // 
            // FormUpdateAdmin
            // 
            this.AcceptButton = this.UpdateAdminBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 560);
            this.Controls.Add(this.ExitBtn);
            this.Controls.Add(this.BackBtn);
            this.Controls.Add(this.UpdateAdminBtn);
            this.Controls.Add(this.Password_3_Tb);
            this.Controls.Add(this.Password_3_Label);
            this.Controls.Add(this.Password_2_Tb);
            this.Controls.Add(this.Password_2_Label);
            this.Controls.Add(this.Password_1_Tb);
            this.Controls.Add(this.Password_1_Label);
            this.Controls.Add(this.ResultsTb);
            this.Controls.Add(this.RegisteredUserTb);
            this.Controls.Add(this.RegisteredUserLabel);
            this.Name = "FormUpdateAdmin";
            this.Text = "<App Title - Register user>";
            this.Load += new System.EventHandler(this.FormUpdateAdmin_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label RegisteredUserLabel;
        private System.Windows.Forms.TextBox RegisteredUserTb;
        private System.Windows.Forms.RichTextBox ResultsTb;
        private System.Windows.Forms.TextBox Password_1_Tb;
        private System.Windows.Forms.Label Password_1_Label;
        private System.Windows.Forms.TextBox Password_2_Tb;
        private System.Windows.Forms.Label Password_2_Label;
        private System.Windows.Forms.TextBox Password_3_Tb;
        private System.Windows.Forms.Label Password_3_Label;
        private System.Windows.Forms.Button UpdateAdminBtn;
        private System.Windows.Forms.Button BackBtn;
        private System.Windows.Forms.Button ExitBtn;
    }
}
