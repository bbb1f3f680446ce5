using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MELVIRIX.FDConfigurator.Properties;

namespace MELVIRIX.FDConfigurator.Forms
{
    // プロジェクトフォルダーのプロジェクトを一覧表示し、選択させるフォーム (OpenProjectForm, DeleteProjectForm の基底)
    public class SelectProjectForm : Form
    {
        private CultureInfo cultureInfo;

        protected ListView projectListView;
        protected Button okButton;
        protected Button cancelButton;
        private ColumnHeader projectListNameColumn;

        // コンストラクタ
        public SelectProjectForm(CultureInfo cultureInfo)
        {
            InitializeComponent();
            this.cultureInfo = cultureInfo;
            // This virtual call runs from the base constructor, so an override runs before the
            // body of a derived class's constructor.
            InitializeDisplay();
        }

        // 画面表示の初期化
        protected virtual void InitializeDisplay()
        {
            // The thread cultures are set before any resource text is read, so FormResources
            // returns strings in the chosen language. Both cultures stay set on this thread after
            // the form closes.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            projectListNameColumn.Text = FormResources.ProjectListNameColumn;
            cancelButton.Text = FormResources.CancelButton;
            UpdateProjectList();
        }

        // プロジェクトフォルダーのプロジェクト (サブフォルダー) を一覧に表示する
        public void UpdateProjectList()
        {
            projectListView.Items.Clear();
            // Directory.GetDirectories throws if the project folder does not exist. An existing
            // folder with no subfolders leaves the list empty.
            foreach (string projectDirectory in Directory.GetDirectories(GetProjectFolder()))
            {
                projectListView.Items.Add(Path.GetFileName(projectDirectory));
            }
            // Clearing the items also drops any selection, so OK stays disabled until the user
            // picks a project again.
            okButton.Enabled = false;
        }

        // プロジェクトフォルダー: データ格納フォルダー (レジストリの WorkingPlace) の下の ProjectPath
        private static string GetProjectFolder()
        {
            FDCAppConfigReader configReader = new FDCAppConfigReader();
            return Path.Combine(global::FDConfigurator.FDCUtility.GetApplicationDataFolder(),
                configReader.GetAppConfigValue<string>(FDCAppConfigReader.ProjectPath));
        }

        // OKボタンがクリックされたとき
        protected virtual void okButton_ClickEventHandler(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        // 選択があるときだけOKボタンを有効にする
        private void projectListView_SelectedIndexChangedEventHandler(object sender, EventArgs e)
        {
            okButton.Enabled = 0 < projectListView.SelectedItems.Count;
        }

        private void InitializeComponent()
        {
            this.projectListView = new ListView();
            this.projectListNameColumn = new ColumnHeader();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // projectListView
            // 
            this.projectListView.Columns.Add(this.projectListNameColumn);
            this.projectListView.FullRowSelect = true;
            this.projectListView.HideSelection = false;
            this.projectListView.Location = new System.Drawing.Point(12, 12);
            this.projectListView.MultiSelect = false;
            this.projectListView.Name = "projectListView";
            this.projectListView.Size = new System.Drawing.Size(336, 200);
            this.projectListView.TabIndex = 0;
            this.projectListView.View = View.Details;
            this.projectListView.SelectedIndexChanged += new EventHandler(this.projectListView_SelectedIndexChangedEventHandler);
            this.projectListNameColumn.Width = 300;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(192, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Click += new EventHandler(this.okButton_ClickEventHandler);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(273, 222);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            // 
            // SelectProjectForm
            // 
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(360, 257);
            this.Controls.Add(this.projectListView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectProjectForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
