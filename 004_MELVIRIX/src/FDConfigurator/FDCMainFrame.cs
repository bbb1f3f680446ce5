using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Jigfdt.Fdt100;
using MELVIRIX.FDConfigurator;
using MELVIRIX.FDConfigurator.Forms;
using MELVIRIX.FDConfigurator.Properties;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Utility;

namespace FDConfigurator
{
    /// <summary>
    /// FDC のメインウィンドウ。プロジェクトを開く・削除する、製品情報を表示する。
    /// </summary>
    public class FDCMainFrame : Form
    {
        private FDCAppConfigReader configReader;
        private CultureInfo cultureInfo;
        // データ格納フォルダ (レジストリの WorkingPlace)
        private string dataFolder;
        // プロジェクトフォルダ
        private string projectFolder;
        // 開いているプロジェクトの名前
        private string projectName;

        private MenuStrip mainMenuStrip;
        private ToolStripMenuItem projectMenuItem;
        private ToolStripMenuItem openProjectMenuItem;
        private ToolStripMenuItem deleteProjectMenuItem;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem productInfoMenuItem;

        // コンストラクタ
        public FDCMainFrame()
        {
            configReader = new FDCAppConfigReader();
            // The culture is set on the thread before InitializeComponent, so the menu texts read
            // from FormResources come in the configured language. An unknown culture name throws
            // here.
            cultureInfo = new CultureInfo(configReader.GetAppConfigValue<string>(FDCAppConfigReader.Culture));
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            dataFolder = FDCUtility.GetApplicationDataFolder();
            projectFolder = Path.Combine(dataFolder, configReader.GetAppConfigValue<string>(FDCAppConfigReader.ProjectPath));

            InitializeComponent();
            UpdateTitle();
        }

        // タイトル: 製品名 - プロジェクト名
        private void UpdateTitle()
        {
            Text = String.IsNullOrEmpty(projectName) ? Resources.ProductName
                : Resources.ProductName + " " + FormResources.TitleSeparates + " " + projectName;
        }

        // プロジェクトを開く
        private void openProjectMenuItem_ClickEventHandler(object sender, EventArgs e)
        {
            using (OpenProjectForm openProjectForm = new OpenProjectForm(cultureInfo))
            {
                if (openProjectForm.ShowDialog(this) == DialogResult.OK)
                {
                    OpenProject(openProjectForm.ProjectName);
                }
            }
        }

        // プログレス表示の下でプロジェクトを開き、DTM カタログの DTM にコンテナを渡す
        private void OpenProject(string name)
        {
            using (ProgressForm progressForm = new ProgressForm(false, FormResources.ProgressFormTitleOpeningProject, cultureInfo))
            {
                // Catches every exception, so any failure of ConnectDtms ends as
                // RequestResult.Exception. Close always runs, so ShowDialog below returns.
                progressForm.ExecuteProcessingEvent += () =>
                {
                    try
                    {
                        progressForm.RequestResult = ConnectDtms(name, progressForm);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        progressForm.RequestResult = RequestResult.Exception;
                    }
                    progressForm.Close();
                };
                progressForm.ShowDialog(this);
                // Any result other than Success shows the error and keeps the previous project
                // name and title.
                if (progressForm.RequestResult == RequestResult.Success)
                {
                    projectName = name;
                    UpdateTitle();
                }
                else
                {
                    MessageBox.Show(this, MessageResources.DTMError, Resources.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private RequestResult ConnectDtms(string name, ProgressForm progressForm)
        {
            // A missing project folder fails before the DTM catalog is read.
            if (!Directory.Exists(Path.Combine(projectFolder, name)))
            {
                return RequestResult.Error;
            }
            FdtContainer fdtContainer = new FdtContainer(configReader.GetAppConfigValue<string>(FDCAppConfigReader.XmlSchemaPath));
            // DTM カタログ: 1 行に 1 つの DTM の型名
            string[] dtmTypeNames = File.ReadAllLines(configReader.GetAppConfigValue<string>(FDCAppConfigReader.DtmCatalogFilePath));
            for (int i = 0; i < dtmTypeNames.Length; i++)
            {
                // The progress percentage uses integer division: with 3 DTMs it reads 33, 66 and
                // 100. An empty catalog skips the loop and succeeds with no DTMs.
                progressForm.UpdateProgress((i + 1) * 100 / dtmTypeNames.Length, dtmTypeNames[i]);
                // GetType with true throws for an unknown type name, and the cast throws for a
                // type that is not IDtm. OpenProject catches both.
                IDtm dtm = (IDtm)Activator.CreateInstance(Type.GetType(dtmTypeNames[i], true));
                // Tags count from 1 in catalog order: the second line of project "Plant" gets
                // "Plant_DTM2". Reordering the catalog changes the tags and the log file names.
                string systemTag = name + "_DTM" + (i + 1);
                // The first DTM that rejects its environment ends the loop. DTMs set up before it
                // are not undone here.
                if (!dtm.Environment(systemTag, GetContainerForDtm(systemTag, fdtContainer)))
                {
                    return RequestResult.Error;
                }
            }
            return RequestResult.Success;
        }

        // ロギングが有効なら、DTM に渡すコンテナを呼び出しを記録する InterceptingFdtContainer で包む
        private IFdtContainer GetContainerForDtm(string systemTag, IFdtContainer fdtContainer)
        {
            // Only 0 disables logging; any other value wraps the container.
            if (configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingEnable) == 0)
            {
                return fdtContainer;
            }
            // One log file per DTM, named after its system tag, in the logging folder under the
            // data folder.
            EventFileRecorder eventFileRecorder = new EventFileRecorder(
                Path.Combine(dataFolder, configReader.GetAppConfigValue<string>(FDCAppConfigReader.LoggingFilePath), systemTag + ".log"),
                configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingEventLimit));
            // Each event type's filter is on when its configuration value is nonzero.
            eventFileRecorder.SetFilter(LogEventTypeEnum.ERROR, configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingErrorFilter) != 0);
            eventFileRecorder.SetFilter(LogEventTypeEnum.EXCEPTION, configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingExceptionFilter) != 0);
            eventFileRecorder.SetFilter(LogEventTypeEnum.WARNING, configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingWarningsFilter) != 0);
            eventFileRecorder.SetFilter(LogEventTypeEnum.FDTINFO, configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingFdtInfoFilter) != 0);
            eventFileRecorder.SetFilter(LogEventTypeEnum.INFO, configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingInfoFilter) != 0);
            eventFileRecorder.SetFilter(LogEventTypeEnum.INTERN, configReader.GetAppConfigValue<int>(FDCAppConfigReader.LoggingInternFilter) != 0);
            return new InterceptingFdtContainer(systemTag, fdtContainer, eventFileRecorder);
        }

        // プロジェクトを削除する
        private void deleteProjectMenuItem_ClickEventHandler(object sender, EventArgs e)
        {
            using (DeleteProjectForm deleteProjectForm = new DeleteProjectForm(cultureInfo))
            {
                deleteProjectForm.DeleteProjectEvent += (name) =>
                {
                    // Deletes the project folder with all its contents, then refreshes the list so
                    // the deleted name no longer appears.
                    Directory.Delete(Path.Combine(projectFolder, name), true);
                    deleteProjectForm.UpdateProjectList();
                };
                deleteProjectForm.ShowDialog(this);
            }
        }

        // 製品情報
        private void productInfoMenuItem_ClickEventHandler(object sender, EventArgs e)
        {
            using (ProductInfoForm productInfoForm = new ProductInfoForm(cultureInfo))
            {
                productInfoForm.ShowDialog(this);
            }
        }

        private void InitializeComponent()
        {
            this.mainMenuStrip = new MenuStrip();
            this.projectMenuItem = new ToolStripMenuItem(FormResources.ProjectViewHeader);
            this.openProjectMenuItem = new ToolStripMenuItem(FormResources.OpenProjectFormTitle, null, this.openProjectMenuItem_ClickEventHandler);
            this.deleteProjectMenuItem = new ToolStripMenuItem(FormResources.DeleteProjectFormTitle, null, this.deleteProjectMenuItem_ClickEventHandler);
            this.helpMenuItem = new ToolStripMenuItem("?");
            this.productInfoMenuItem = new ToolStripMenuItem(FormResources.ProductInfoFormTitle, null, this.productInfoMenuItem_ClickEventHandler);
            this.projectMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.openProjectMenuItem, this.deleteProjectMenuItem });
            this.helpMenuItem.DropDownItems.Add(this.productInfoMenuItem);
            this.mainMenuStrip.Items.AddRange(new ToolStripItem[] { this.projectMenuItem, this.helpMenuItem });
            this.Controls.Add(this.mainMenuStrip);
            this.MainMenuStrip = this.mainMenuStrip;
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Icon = Resources.FDCIcon;
            this.Name = "FDCMainFrame";
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
