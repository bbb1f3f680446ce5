using System;

namespace MELVIRIX.FDConfigurator.Forms
{
    /// <summary>
    /// DeleteProjectForm
    /// </summary>
    public class DeleteProjectForm : SelectProjectForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cultureInfo">CultureInfo</param>
        public DeleteProjectForm(System.Globalization.CultureInfo cultureInfo) : base(cultureInfo)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initialize display text.
        /// </summary>
        protected override void InitializeDisplay()
        {
            base.InitializeDisplay();

            this.Text = Properties.FormResources.DeleteProjectFormTitle;
            this.okButton.Text = Properties.FormResources.DeleteProjectFormOkButton;
            this.cancelButton.Text = Properties.FormResources.DeleteProjectFormCancelButton;
        }

        #region event handling

        public delegate void DeleteProject(String projectName);
        public event DeleteProject DeleteProjectEvent;

        /// <summary>
        /// event when form is OK.
        /// </summary>
        /// <param name="projectName">project name</param>
        private void OnDeleteProject(String projectName)
        {
            if (DeleteProjectEvent != null)
            {
                this.DeleteProjectEvent(projectName);
            }
        }

        /// <summary>
        /// OK button event handling.
        /// </summary>
        /// <param name="sender">object that is set as sender</param>
        /// <param name="e">arguments for event</param>
        protected override void okButton_ClickEventHandler(object sender, EventArgs e)
        {
            // when Select item, delete item event
            if (0 < projectListView.SelectedItems.Count)
            {
                this.OnDeleteProject(projectListView.SelectedItems[0].Text);
            }
            // when no selected, disable delete button
            if (projectListView.SelectedItems.Count == 0)
            {
                this.okButton.Enabled = false;
            }
        }

        #endregion event handling
    }
}
