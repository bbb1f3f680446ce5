namespace MELVIRIX.FDConfigurator.Forms
{
    partial class ProgressForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusMessageLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(16, 61);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(541, 23);
            this.progressBar.TabIndex = 1;
            // 
            // statusMessageLabel
            // 
            this.statusMessageLabel.Location = new System.Drawing.Point(14, 12);
            this.statusMessageLabel.Name = "statusMessageLabel";
            this.statusMessageLabel.Size = new System.Drawing.Size(543, 39);
            this.statusMessageLabel.TabIndex = 2;
            this.statusMessageLabel.Text = "statusMessageLabel";
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(237, 90);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(91, 20);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.TabStop = false;
            this.cancelButton.Text = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_ClickEventHandler);
            // 
            // ProgressForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(571, 123);
            this.ControlBox = false;
            this.Controls.Add(this.statusMessageLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Progress";
            this.Load += new System.EventHandler(this.ProgressForm_LoadEventHandler);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label statusMessageLabel;
        private System.Windows.Forms.Button cancelButton;
    }
}
