/*
 * Shows a fixed-size about dialog. The designer code builds the controls, then the form switches
 * the current thread to the given culture and fills every caption, the version line and the icon
 * from resource classes, so the text comes out in that language. The single button closes the
 * form.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using MELVIRIX.FDConfigurator.Properties;

namespace MELVIRIX.FDConfigurator.Forms {
    public partial class ProductInfoForm : Form {
        private CultureInfo cultureInfo;

        // コンストラクタ
        public ProductInfoForm(CultureInfo cultureInfo) {
            // Must come before InitializeDisplay, which writes into the controls created here.
            InitializeComponent();
            this.cultureInfo = cultureInfo;
            InitializeDisplay();
        }

        // 画面表示の初期化
        private void InitializeDisplay() {
            // カレント スレッドのカルチャを設定する。
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            // Set before the resource lookups below so they resolve in this culture; the setting
            // stays on the calling thread after the form closes.
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // タイトル
            Text = FormResources.ProductInfoFormTitle;

            // 製品説明
            productExplanationLabel.Text = FormResources.ProductInfoFormProductExplanation;

            // バージョン情報
            productVersionLabel.Text = Resources.ProductName + FormResources.ProductInfoFormVersionText + Resources.MajorProductVersion + FormResources.ProductInfoFormVersionDot + Resources.MinorProductVersion + Resources.ProductRevision;

            // 著作権
            copyRightLabel.Text = FormResources.ProductInfoFormCopyRight;
            copyRightLabelOfFdtc.Text = FormResources.ProductInfoFormCopyRightOfFdtc;

            // ライセンス説明
            licenseExplanationLabel.Text = FormResources.ProductInfoFormLicenseExplanation;

            // アイコン
            productIconPictureBox.Image = Resources.FDCIcon.ToBitmap();

            // OKボタン
            okButton.Text = FormResources.ProductInfoFormOKButton;
        }

        // OKボタンがクリックされたとき
        private void okButton_ClickEventHandler(object sender, EventArgs e) {
            // The designer also makes this button the accept and cancel button, so Enter and Esc
            // reach here too.
            Close();
        }

    }
}
