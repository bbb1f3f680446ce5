namespace MELVIRIX.FDConfigurator.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MessageResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MessageResources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MELVIRIX.FDConfigurator.Properties.MessageResources", typeof(MessageResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   DTM の接続に関するの復帰不能エラーが発生しました。
        ///操作を継続すると、プロジェクトへの接続を喪失してしまう可能性があります。
        ///以降の操作には、プロジェクトの保存が必要になりますが、保存はできるだけ速やかに行ってください。
        ///
        ///指定したプロジェクトは保存済みです。
        ///復帰不能エラーが発生した以降の操作を元に戻したい時は、下記ボタンにてプロジェクトを保存してください。
        ///保存せずにプロジェクトを開き直した場合は、復帰不能エラー以降の操作は元に戻ります。
        ///
        ///再度起動した時に同じエラーが再現した場合は、設計値などに問題がある場合があります。
        ///設計値を確認後に再び起動を繰り返してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ApplicationForcedTerminationForDTMException {
            get {
                return ResourceManager.GetString("ApplicationForcedTerminationForDTMException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   システム名称([SystemTag]) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string AuditTrailEventMessage {
            get {
                return ResourceManager.GetString("AuditTrailEventMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   二重起動 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DoubleStart {
            get {
                return ResourceManager.GetString("DoubleStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ディバイスドライバーでエラーが発生しています。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DTMError {
            get {
                return ResourceManager.GetString("DTMError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [DTM名称][DTM型番][DTMソフト型番] に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DTMTagLabel {
            get {
                return ResourceManager.GetString("DTMTagLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エクスポートが完了しました。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ExportCompleteMessage {
            get {
                return ResourceManager.GetString("ExportCompleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エクスポートする上限値を超えています。
        ///エクスポート文字列は4000文字以下にしてください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ExportErrExceedMax {
            get {
                return ResourceManager.GetString("ExportErrExceedMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エクスポートする項目がありません に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ExportErrNothingDTM {
            get {
                return ResourceManager.GetString("ExportErrNothingDTM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インポートが完了しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ImportCompleteMessage {
            get {
                return ResourceManager.GetString("ImportCompleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インポートする上限値を超えています。
        ///インポート文字列は4000文字以下にしてください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ImportErrExceedMax {
            get {
                return ResourceManager.GetString("ImportErrExceedMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インポートする項目がありません に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ImportErrNothingDTM {
            get {
                return ResourceManager.GetString("ImportErrNothingDTM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メッセージ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string MessageLabel {
            get {
                return ResourceManager.GetString("MessageLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   e-Manualの起動に失敗しました。e-Manual が存在することを確認してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NoExistEMaualViewer {
            get {
                return ResourceManager.GetString("NoExistEMaualViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定された文字列に使用禁止文字が含まれています。
        /// </summary>
        internal static string ProhibitionCharactorsError {
            get {
                return ResourceManager.GetString("ProhibitionCharactorsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトの保存が確認されていません。保存しますか。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectCloseConfirmation {
            get {
                return ResourceManager.GetString("ProjectCloseConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトが開いていない状態です。強制終了しますか？ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectCompulsionCloseConfirmation {
            get {
                return ResourceManager.GetString("ProjectCompulsionCloseConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定されたプロジェクト名は、現在開いているプロジェクト名と同じです。
        /// </summary>
        internal static string ProjectCreateErrorBySameNameAsOpeningProject {
            get {
                return ResourceManager.GetString("ProjectCreateErrorBySameNameAsOpeningProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクト名が同じものが既に存在しています。
        ///別のプロジェクト名を作成してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectCreateErrorBySameNameExists {
            get {
                return ResourceManager.GetString("ProjectCreateErrorBySameNameExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトの作成数が最大値に達しています。
        ///不要なプロジェクトを削除してから、作成してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectCreateErrorByUpperLimit {
            get {
                return ResourceManager.GetString("ProjectCreateErrorByUpperLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトを削除しますか？ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectDeleteConfirmation {
            get {
                return ResourceManager.GetString("ProjectDeleteConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトの保存が確認されていません。保存しますか。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectSaveConfirmation {
            get {
                return ResourceManager.GetString("ProjectSaveConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   先頭末尾の半角スペース、全角スペースは使用禁止です。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ReservationStringsError {
            get {
                return ResourceManager.GetString("ReservationStringsError", resourceCulture);
            }
        }
    }
}
