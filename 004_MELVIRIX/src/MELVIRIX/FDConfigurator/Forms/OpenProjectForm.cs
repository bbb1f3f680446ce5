/*
 * A project-picking dialog built on the shared selection form, which swaps in localized title and
 * button text and records the chosen project's name when OK is clicked. ProjectName is read by the
 * caller after the dialog closes.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using MELVIRIX.FDConfigurator.Properties;

namespace MELVIRIX.FDConfigurator.Forms
{
    public class OpenProjectForm : SelectProjectForm
    {
        private System.ComponentModel.IContainer components;

        public OpenProjectForm(CultureInfo cultureInfo) : base(cultureInfo)
        {
            InitializeComponent();
            // Starting from an empty string means a caller that reads ProjectName after a cancel
            // gets an empty string, not null.
            ProjectName = string.Empty;
        }
        public string ProjectName { get; private set; }

        protected override void InitializeDisplay()
        {
            // The base setup runs first, so the resource strings below overwrite whatever text it
            // assigned.
            base.InitializeDisplay();
            this.Text = FormResources.OpenProjectFormTitle;

            okButton.Text = FormResources.OpenProjectFormOkButton;
            cancelButton.Text = FormResources.OpenProjectFormCancelButton;
        }

        protected override void okButton_ClickEventHandler(object sender, EventArgs e)
        {
            // The name is taken from the first selected item and stored before the base OK
            // handling runs.
            ProjectName = projectListView.SelectedItems[0].Text;
            base.okButton_ClickEventHandler(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal, not during finalization.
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
            this.components = new System.ComponentModel.Container();
        }

#endregion
    }
}
