namespace BreadCrumbGenerator
{
    partial class BreadCrumbGeneratorForm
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
            this.SourcesGridView = new System.Windows.Forms.DataGridView();
            this.SelectColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ClientColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DDHostColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StorageUnitColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UserColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ModelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PeriodLabel = new System.Windows.Forms.Label();
            this.PeriodComboBox = new System.Windows.Forms.ComboBox();
            this.DestinationLabel = new System.Windows.Forms.Label();
            this.DestinationTextBox = new System.Windows.Forms.TextBox();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.DiscoverButton = new System.Windows.Forms.Button();
            this.GenerateButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.SourcesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // SourcesGridView
            // 
            this.SourcesGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.SourcesGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.SourcesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SelectColumn,
            this.ClientColumn,
            this.DDHostColumn,
            this.StorageUnitColumn,
            this.UserColumn,
            this.ModelColumn});
            this.SourcesGridView.Location = new System.Drawing.Point(12, 12);
            this.SourcesGridView.Name = "SourcesGridView";
            this.SourcesGridView.Size = new System.Drawing.Size(696, 250);
            this.SourcesGridView.TabIndex = 0;
            // 
            // SelectColumn
            // 
            this.SelectColumn.FillWeight = 40F;
            this.SelectColumn.Name = "SelectColumn";
            // 
            // ClientColumn
            // 
            this.ClientColumn.Name = "ClientColumn";
            // 
            // DDHostColumn
            // 
            this.DDHostColumn.Name = "DDHostColumn";
            // 
            // StorageUnitColumn
            // 
            this.StorageUnitColumn.Name = "StorageUnitColumn";
            // 
            // UserColumn
            // 
            this.UserColumn.Name = "UserColumn";
            // 
            // ModelColumn
            // 
            this.ModelColumn.Name = "ModelColumn";
            // 
            // PeriodLabel
            // 
            this.PeriodLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PeriodLabel.AutoSize = true;
            this.PeriodLabel.Location = new System.Drawing.Point(12, 277);
            this.PeriodLabel.Name = "PeriodLabel";
            this.PeriodLabel.TabIndex = 1;
            this.PeriodLabel.Text = "Period:";
            // 
            // PeriodComboBox
            // 
            this.PeriodComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.PeriodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PeriodComboBox.Location = new System.Drawing.Point(90, 274);
            this.PeriodComboBox.Name = "PeriodComboBox";
            this.PeriodComboBox.Size = new System.Drawing.Size(120, 21);
            this.PeriodComboBox.TabIndex = 2;
            // 
            // DestinationLabel
            // 
            this.DestinationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DestinationLabel.AutoSize = true;
            this.DestinationLabel.Location = new System.Drawing.Point(12, 307);
            this.DestinationLabel.Name = "DestinationLabel";
            this.DestinationLabel.TabIndex = 3;
            this.DestinationLabel.Text = "Destination:";
            // 
            // DestinationTextBox
            // 
            this.DestinationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.DestinationTextBox.Location = new System.Drawing.Point(90, 304);
            this.DestinationTextBox.Name = "DestinationTextBox";
            this.DestinationTextBox.Size = new System.Drawing.Size(618, 20);
            this.DestinationTextBox.TabIndex = 4;
            // 
            // StatusLabel
            // 
            this.StatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusLabel.Location = new System.Drawing.Point(12, 334);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(696, 30);
            this.StatusLabel.TabIndex = 5;
            // 
            // DiscoverButton
            // 
            this.DiscoverButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DiscoverButton.Location = new System.Drawing.Point(12, 372);
            this.DiscoverButton.Name = "DiscoverButton";
            this.DiscoverButton.Size = new System.Drawing.Size(130, 25);
            this.DiscoverButton.TabIndex = 6;
            this.DiscoverButton.Text = "&Run Discovery";
            this.DiscoverButton.Click += new System.EventHandler(this.DiscoverButton_Click);
            // 
            // GenerateButton
            // 
            this.GenerateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.GenerateButton.Location = new System.Drawing.Point(532, 372);
            this.GenerateButton.Name = "GenerateButton";
            this.GenerateButton.Size = new System.Drawing.Size(90, 25);
            this.GenerateButton.TabIndex = 7;
            this.GenerateButton.Text = "&Generate";
            this.GenerateButton.Click += new System.EventHandler(this.GenerateButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.Location = new System.Drawing.Point(628, 372);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(80, 25);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "&Close";
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // BreadCrumbGeneratorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 409);
            this.Controls.Add(this.SourcesGridView);
            this.Controls.Add(this.PeriodLabel);
            this.Controls.Add(this.PeriodComboBox);
            this.Controls.Add(this.DestinationLabel);
            this.Controls.Add(this.DestinationTextBox);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.DiscoverButton);
            this.Controls.Add(this.GenerateButton);
            this.Controls.Add(this.CloseButton);
            this.Name = "BreadCrumbGeneratorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BreadCrumbGeneratorForm_FormClosing);
            this.Load += new System.EventHandler(this.BreadCrumbGeneratorForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.SourcesGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.DataGridView SourcesGridView;
        private System.Windows.Forms.DataGridViewCheckBoxColumn SelectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DDHostColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn StorageUnitColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UserColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ModelColumn;
        private System.Windows.Forms.Label PeriodLabel;
        internal System.Windows.Forms.ComboBox PeriodComboBox;
        private System.Windows.Forms.Label DestinationLabel;
        internal System.Windows.Forms.TextBox DestinationTextBox;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.Button DiscoverButton;
        private System.Windows.Forms.Button GenerateButton;
        private System.Windows.Forms.Button CloseButton;
    }
}
