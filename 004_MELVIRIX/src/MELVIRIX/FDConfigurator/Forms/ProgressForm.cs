/*
 * A modal progress dialog that runs caller-supplied work and shows its progress. When the form
 * loads it starts a Task, and that Task posts ExecuteProcessingEvent back to the UI thread with
 * BeginInvoke, so the handlers run on the UI thread. UpdateProgress may be called from any thread;
 * it also moves to the UI thread, and it only ever moves the bar forward. Pressing Cancel disables
 * the button and raises StopProcess; the subscribers decide how to stop.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Threading;
using System.Threading.Tasks;
using MELVIRIX.FDConfigurator.Properties;
using System.Globalization;

namespace MELVIRIX.FDConfigurator.Forms
{
    // プログレス表示とキャンセル機能を持ったモーダルフォーム
    public partial class ProgressForm : Form {
        // 処理実行
        public delegate void ExecuteProcessing();

        private CultureInfo cultureInfo;
        private RequestResult requestResult;

        /// <summary>
        /// This is a plain stored value that the form itself never sets or reads, so its meaning
        /// rests with the code that uses the form.
        /// </summary>
        public RequestResult RequestResult
        {
            get { return requestResult; }
            set { requestResult = value; }
        }

        // コンストラクタ
        public ProgressForm(bool cancelEnabled, string formTitle, CultureInfo cultureInfo) {

            InitializeComponent();
            this.cultureInfo = cultureInfo;
            InitializeDisplay(cancelEnabled, formTitle);
        }

        // 進捗度更新
        public void UpdateProgress(int progress, string message) {
            // デリゲート
            if (InvokeRequired) {
                // The call is queued rather than waited for, so the caller never blocks on the UI
                // thread, and the label and bar change later in the order the calls were posted.
                BeginInvoke(new Action<int, string>(UpdateProgress), new object[] { progress, message });
                return;
            }
            try {
                // Update paints any invalidated areas immediately, both before and after the
                // changes, so the new text and bar show even while the UI thread is busy.
                Update();

                // メッセージがnullでない場合はラベルを更新する
                if (!String.IsNullOrEmpty(message)) {
                    // A null or empty message leaves the previous text in place.
                    statusMessageLabel.Text = message;
                }
                // 引数のprogressの値が、現在のプログレスバーの値よりも大きい場合は、プログレスバーを進める。引数のprogressの値が現在のプログレスバーの値よりも小さい場合は、プログレスバーは下がらない。
                if (progressBar.Value < progress) {
                    // With the bar at 40, a call with 30 leaves it at 40 and a call with 60 sets
                    // it to 60. A value above Maximum, which is left at 100, throws and is caught
                    // below.
                    progressBar.Value = progress;
                }

                Update();

            } catch (Exception exc) {
                // Errors are only written to the console, and the dialog keeps running.
                Console.WriteLine(exc.Message);
            }
        }

        // 画面表示の初期化
        private void InitializeDisplay(bool cancelEnabled, string formTitle) {
            // カレント スレッドのカルチャを設定する。
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // タイトル
            Text = formTitle;

            // キャンセルボタン
            cancelButton.Text = FormResources.ProgressFormCancelButton;
            cancelButton.Enabled = cancelEnabled;

            //プログレスバー・ステータスラベルの初期化
            progressBar.Value = 0;
            statusMessageLabel.Text = "";
        }

        //キャンセルボタンが押された場合の処理
        public event EventHandler StopProcess;

        //キャンセルボタンが押された場合の処理
        private void OnStopProcess() {
            // With no subscribers, a click on Cancel only disables the button.
            if (this.StopProcess != null) {
                StopProcess(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 指定した処理を実行するイベント
        /// </summary>
        public event ExecuteProcessing ExecuteProcessingEvent;

        private void OnExecuteProcessingEvent() {
            if (this.InvokeRequired) {
                // When this is reached from the load Task, the call is posted to the UI thread and
                // the Task finishes at once.
                BeginInvoke(new Action(OnExecuteProcessingEvent));
                return;
            }

            if (this.ExecuteProcessingEvent != null) {
                ExecuteProcessingEvent();
            }
        }

        //キャンセルボタン
        private void cancelButton_ClickEventHandler(object sender, EventArgs e) {
            // Disabling the button first means a second click cannot raise StopProcess again.
            cancelButton.Enabled = false;
            OnStopProcess();
        }

        //フォームロードイベントハンドラ
        private void ProgressForm_LoadEventHandler(object sender, EventArgs e) {
            // Load fires after the window handle exists, which BeginInvoke needs. Nothing here
            // waits for the Task.
            Task task = new Task(() => {
                //ユーザがセットした処理を実行する
                OnExecuteProcessingEvent();
            });
            task.Start();
        }

    }
}
