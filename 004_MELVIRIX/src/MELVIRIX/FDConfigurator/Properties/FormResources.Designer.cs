namespace MELVIRIX.FDConfigurator.Properties {
    using System;
    
    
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
    internal class FormResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FormResources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MELVIRIX.FDConfigurator.Properties.FormResources", typeof(FormResources).Assembly);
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
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DeleteProjectFormCancelButton {
            get {
                return ResourceManager.GetString("DeleteProjectFormCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DeleteProjectFormOkButton {
            get {
                return ResourceManager.GetString("DeleteProjectFormOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクト削除 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DeleteProjectFormTitle {
            get {
                return ResourceManager.GetString("DeleteProjectFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DTMカタログ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DtmCatalogViewHader {
            get {
                return ResourceManager.GetString("DtmCatalogViewHader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DTMカタログ更新 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DtmCatalogViewUpdateButton {
            get {
                return ResourceManager.GetString("DtmCatalogViewUpdateButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DTM ファイル(*.dtmx)|*.dtmx に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string dtmxFileFilter {
            get {
                return ResourceManager.GetString("dtmxFileFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DTMファイルの選択 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string dtmxFileSelectFormTitle {
            get {
                return ResourceManager.GetString("dtmxFileSelectFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エクスポート に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ExportFuncName {
            get {
                return ResourceManager.GetString("ExportFuncName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エクスポートしています。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ExportProgressValue {
            get {
                return ResourceManager.GetString("ExportProgressValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入出力処理中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ImportExportProgressTitle {
            get {
                return ResourceManager.GetString("ImportExportProgressTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インポート に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ImportFuncName {
            get {
                return ResourceManager.GetString("ImportFuncName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インポートしています。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ImportProgressValue {
            get {
                return ResourceManager.GetString("ImportProgressValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NewProjectFormCancelButton {
            get {
                return ResourceManager.GetString("NewProjectFormCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトの説明
        ///（全角10文字以内） に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NewProjectFormDescriptionText {
            get {
                return ResourceManager.GetString("NewProjectFormDescriptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NewProjectFormOkButton {
            get {
                return ResourceManager.GetString("NewProjectFormOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクト新規作成 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string NewProjectFormTitle {
            get {
                return ResourceManager.GetString("NewProjectFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OpenProjectFormCancelButton {
            get {
                return ResourceManager.GetString("OpenProjectFormCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開く に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OpenProjectFormOkButton {
            get {
                return ResourceManager.GetString("OpenProjectFormOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトを開く に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OpenProjectFormTitle {
            get {
                return ResourceManager.GetString("OpenProjectFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動時の設定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Option_StartUpSettingOperationPhaseTitle {
            get {
                return ResourceManager.GetString("Option_StartUpSettingOperationPhaseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ※ 設定するプロジェクトフォルダーにファイルがある場合は自動で削除されるため注意が必要です。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Option_StartUpSettingOptionAttention {
            get {
                return ResourceManager.GetString("Option_StartUpSettingOptionAttention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Option_UserOptionFormCancelButton {
            get {
                return ResourceManager.GetString("Option_UserOptionFormCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Option_UserOptionFormOKButton {
            get {
                return ResourceManager.GetString("Option_UserOptionFormOKButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オプション に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Option_UserOptionFormTitle {
            get {
                return ResourceManager.GetString("Option_UserOptionFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   製品の著作権表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormCopyRight {
            get {
                return ResourceManager.GetString("ProductInfoFormCopyRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FDTC の著作権表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormCopyRightOfFdtc {
            get {
                return ResourceManager.GetString("ProductInfoFormCopyRightOfFdtc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   下記の利用条件を遵守する限り使用を許諾します。
        ///
        ///　当社は理由の如何にかかわらず、製品及び製品の使用に関していかなる責任も負いませんので、あらかじめご了承ください。
        ///
        ///　FDCの制作に際しては、下記の製作物を使用しています。
        ///　これらの製作物に関する著作権その他の知的財産権は下記著作権者に帰属し、著作権法および国際条約の規定により保護されています。
        /// に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormLicenseExplanation {
            get {
                return ResourceManager.GetString("ProductInfoFormLicenseExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FDTCソースコード
        ///  コールバック部分
        ///  VisGuruソース
        ///  WPFソース
        /// に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormLicenseObjectExplanation {
            get {
                return ResourceManager.GetString("ProductInfoFormLicenseObjectExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormOKButton {
            get {
                return ResourceManager.GetString("ProductInfoFormOKButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「FDConfigurator」（エフディーコンフィギュレーター）とは、
        ///ネットワークディフューションの適用・実用化に向けて作成した 
        ///フィールド機器のネットワーク化の為の総合的な開発支援する
        ///ソフトウェアツールです。
        ///次世代FDT Version1.2の標準ディバイスタイプマネージャー
        ///（ＤＴＭ）実装技術に則り、人感センサーおよび絞り弁用
        ///ディバイスタイプマネージャー（ＤＴＭ）、汎用FAPオペ
        ///レータ（ＰＧＰオペレータ）をサポートしています。
        ///
        ///【留意事項】
        ///本ソフトウェアはＰＬＣトータルエンジニアリングソフトウェアＧＸ　　
        ///　　　　　　　　　　　　　　　　　　　【SW1DND-GXW-EA・SW0DND-.. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormProductExplanation {
            get {
                return ResourceManager.GetString("ProductInfoFormProductExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ソフトウェア使用許諾条件 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormTitle {
            get {
                return ResourceManager.GetString("ProductInfoFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   . に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormVersionDot {
            get {
                return ResourceManager.GetString("ProductInfoFormVersionDot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Version に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProductInfoFormVersionText {
            get {
                return ResourceManager.GetString("ProductInfoFormVersionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProgressFormCancelButton {
            get {
                return ResourceManager.GetString("ProgressFormCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DTM情報収集中... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProgressFormTitleDTMUpdatingCatalog {
            get {
                return ResourceManager.GetString("ProgressFormTitleDTMUpdatingCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Importing... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProgressFormTitleOpeningProject {
            get {
                return ResourceManager.GetString("ProgressFormTitleOpeningProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクト保存中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProgressFormTitleSavingProject {
            get {
                return ResourceManager.GetString("ProgressFormTitleSavingProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクト名 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectListNameColumn {
            get {
                return ResourceManager.GetString("ProjectListNameColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクト に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ProjectViewHeader {
            get {
                return ResourceManager.GetString("ProjectViewHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   - に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string TitleSeparates {
            get {
                return ResourceManager.GetString("TitleSeparates", resourceCulture);
            }
        }
    }
}
