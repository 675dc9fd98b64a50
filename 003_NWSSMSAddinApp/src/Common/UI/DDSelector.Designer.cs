namespace NWSSMSAddinApp.Common.UI
{
	partial class DDSelector
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtDDServer = new System.Windows.Forms.TextBox();
			this.btnDDServer = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtDDServer
			// 
			this.txtDDServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtDDServer.Location = new System.Drawing.Point(0, 0);
			this.txtDDServer.Name = "txtDDServer";
			this.txtDDServer.ReadOnly = true;
			this.txtDDServer.Size = new System.Drawing.Size(202, 20);
			this.txtDDServer.TabIndex = 0;
			// 
			// btnDDServer
			// 
			this.btnDDServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDDServer.Location = new System.Drawing.Point(208, 0);
			this.btnDDServer.Name = "btnDDServer";
			this.btnDDServer.Size = new System.Drawing.Size(28, 20);
			this.btnDDServer.TabIndex = 1;
			this.btnDDServer.Text = "...";
			this.btnDDServer.UseVisualStyleBackColor = true;
			this.btnDDServer.Click += new System.EventHandler(this.btnDDServer_Click);
			// 
			// DDSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnDDServer);
			this.Controls.Add(this.txtDDServer);
			this.Name = "DDSelector";
			this.Size = new System.Drawing.Size(236, 21);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox txtDDServer;
		private System.Windows.Forms.Button btnDDServer;
	}
}
