namespace MELVIRIX.FDConfigurator.Forms {
    partial class ProductInfoForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.productIconPictureBox = new System.Windows.Forms.PictureBox();
            this.productExplanationLabel = new System.Windows.Forms.Label();
            this.productVersionLabel = new System.Windows.Forms.Label();
            this.copyRightLabel = new System.Windows.Forms.Label();
            this.licenseExplanationLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.copyRightLabelOfFdtc = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.productIconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // productIconPictureBox
            // 
            this.productIconPictureBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.productIconPictureBox.InitialImage = null;
            this.productIconPictureBox.Location = new System.Drawing.Point(12, 12);
            this.productIconPictureBox.Name = "productIconPictureBox";
            this.productIconPictureBox.Size = new System.Drawing.Size(32, 32);
            this.productIconPictureBox.TabIndex = 0;
            this.productIconPictureBox.TabStop = false;
            // 
            // productExplanationLabel
            // 
            this.productExplanationLabel.AutoSize = true;
            this.productExplanationLabel.Location = new System.Drawing.Point(66, 12);
            this.productExplanationLabel.Name = "productExplanationLabel";
            this.productExplanationLabel.Size = new System.Drawing.Size(129, 12);
            this.productExplanationLabel.TabIndex = 1;
            this.productExplanationLabel.Text = "productExplanationLabel";
            // 
            // productVersionLabel
            // 
            this.productVersionLabel.Location = new System.Drawing.Point(66, 32);
            this.productVersionLabel.Name = "productVersionLabel";
            this.productVersionLabel.Size = new System.Drawing.Size(305, 32);
            this.productVersionLabel.TabIndex = 2;
            this.productVersionLabel.Text = "productVersionLabel";
            // 
            // copyRightLabel
            // 
            this.copyRightLabel.Location = new System.Drawing.Point(10, 64);
            this.copyRightLabel.Name = "copyRightLabel";
            this.copyRightLabel.Size = new System.Drawing.Size(342, 38);
            this.copyRightLabel.TabIndex = 3;
            this.copyRightLabel.Text = "copyRightLabel";
            // 
            // licenseExplanationLabel
            // 
            this.licenseExplanationLabel.Location = new System.Drawing.Point(10, 177);
            this.licenseExplanationLabel.Name = "licenseExplanationLabel";
            this.licenseExplanationLabel.Size = new System.Drawing.Size(361, 61);
            this.licenseExplanationLabel.TabIndex = 5;
            this.licenseExplanationLabel.Text = "licenseExplanationLabel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.okButton.Location = new System.Drawing.Point(297, 230);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_ClickEventHandler);
            // 
            // copyRightLabelOfFdtc
            // 
            this.copyRightLabelOfFdtc.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.copyRightLabelOfFdtc.Location = new System.Drawing.Point(16, 105);
            this.copyRightLabelOfFdtc.Multiline = true;
            this.copyRightLabelOfFdtc.Name = "copyRightLabelOfFdtc";
            this.copyRightLabelOfFdtc.ReadOnly = true;
            this.copyRightLabelOfFdtc.Size = new System.Drawing.Size(336, 51);
            this.copyRightLabelOfFdtc.TabIndex = 7;
            this.copyRightLabelOfFdtc.TabStop = false;
            // 
            // ProductInfoForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(377, 257);
            this.ControlBox = false;
            this.Controls.Add(this.copyRightLabelOfFdtc);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.licenseExplanationLabel);
            this.Controls.Add(this.copyRightLabel);
            this.Controls.Add(this.productVersionLabel);
            this.Controls.Add(this.productExplanationLabel);
            this.Controls.Add(this.productIconPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProductInfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProductInfoForm";
            ((System.ComponentModel.ISupportInitialize)(this.productIconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox productIconPictureBox;
        private System.Windows.Forms.Label productExplanationLabel;
        private System.Windows.Forms.Label productVersionLabel;
        private System.Windows.Forms.Label copyRightLabel;
        private System.Windows.Forms.Label licenseExplanationLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox copyRightLabelOfFdtc;
    }
}
