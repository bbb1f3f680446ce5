/*
 * Holds the key names used to look up settings in the appSettings section, together with the FDC
 * and e-Manual Viewer registry paths and their value names. Creating an instance parses
 * FDC.exe.config, resolved against the current working directory. A missing file or bad XML
 * therefore throws at construction time. After that, GetAppConfigValue looks up a key through an
 * AppSettingsReader and returns the value as the requested type. Callers pass one of the string
 * constants as the key, for example GetAppConfigValue<string>(ProjectPath) looks up "ProjectPath".
 */
using System.Configuration;
using System.Xml;

namespace MELVIRIX.FDConfigurator
{
    /// <summary>
    /// Fdc Config を読み込むクラス
    /// </summary>
    class FDCAppConfigReader
    {
        //カルチャの設定。
        //string型
        public const string Culture = "Culture";

        //プロジェクトの初期設定フォルダ。
        //string型
        public const string ProjectPath = "ProjectPath";

        //プロジェクトデータベースのファイル名。
        //string型
        public const string ProjectDbName = "ProjectDBName";

        //DTMカタログデータベースのファイル名。
        //string型
        public const string DtmCatalogFilePath = "DTMCatalogFilePath";

        //アプリケーションのXMLスキーマのフォルダー。
        //string型
        public const string XmlSchemaPath = "XMLSchemaPath";

        // 「FDC」共通のレジストリのキー。
        public const string REGISTRY_SUBKEY_FDC = "Software\\MELVIRIX\\FDConfigurator\\CurrentVersion";

        //FDCのインストールフォルダのキーの名前。
        public const string REGISTRY_SUBKEY_FDC_INSTALLPATH = "InstallPath";

        //FDCインストールフォルダの中の、ドキュメントフォルダの名前。
        public const string DOC_FOLDER = @"Doc";

        // e-Manual Viewer のソフトウェアの登録キー
        public const string REGISTRY_SUBKEY_EMANUAL = "Software\\MELVIRIX\\e-Manual Viewer";

        public const string REGISTRY_SUBKEY_EMANUAL_APPMAIN = "AppMain";

        public const uint APPERR_SUCCESS = 1;

        //ロギング機能を有効に設定するか。
        //同値にDWORD型
        public const string LoggingEnable = "EnableLogging";

        //ログファイルの出力先フォルダ。
        //同値にSTRING型
        public const string LoggingFilePath = "LogFilePath";

        //ログファイルの最大容量。 (MByte)
        //同値にDWORD型
        public const string LoggingEventLimit = "LogEventLimit";

        //エラー種別を出力するかどうかを表す。
        //同値にDWORD型
        //-1 -- 出力する
        // 0 -- 出力しない
        public const string LoggingErrorFilter = "FilterErrorLogs";

        //例外種別を出力するかどうかを表す。
        //同値にDWORD型
        //-1 -- 出力する
        // 0 -- 出力しない
        public const string LoggingExceptionFilter = "FilterExceptionLogs";

        //警告種別を出力するかどうかを表す。
        //同値にDWORD型
        //-1 -- 出力する
        // 0 -- 出力しない
        public const string LoggingWarningsFilter = "FilterWarningLogs";

        //Fdt情報種別を出力するかどうかを表す。
        //同値にDWORD型
        //-1 -- 出力する
        // 0 -- 出力しない
        public const string LoggingFdtInfoFilter = "FilterFdtInfoLogs";

        //情報種別を出力するかどうかを表す。
        //同値にDWORD型
        //-1 -- 出力する
        // 0 -- 出力しない
        public const string LoggingInfoFilter = "FilterInfoLogs";

        //内部種別を出力するかどうかを表す。
        //同値にDWORD型
        //-1 -- 出力する
        // 0 -- 出力しない
        public const string LoggingInternFilter = "FilterInternLogs";

        // ///////////////////////////////////////////////////////////////////////////////
        // メンバ変数
        // ///////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// AppSettingsReader型オブジェクト
        /// </summary>
        private AppSettingsReader appSettingsReader;

        //FDCApp.configファイルの読み込み
        public FDCAppConfigReader()
        {
            var configDoc = new XmlDocument();

            // Because the path is relative, the file is found only when the working directory
            // contains it, which is not necessarily the executable's folder.
            using(var ifs = new System.IO.StreamReader("FDC.exe.config"))
            using(var reader = new XmlTextReader(ifs) { DtdProcessing = DtdProcessing.Prohibit })
                configDoc.Load(reader);

            // AppSettingsReader reads appSettings through the .NET configuration system, which
            // looks at the running application's configuration file.
            appSettingsReader = new AppSettingsReader();
        }

        //指定された値を、アプリケーションの構成ファイルの appSettings セクションから取得して返す。
        public T GetAppConfigValue<T>(string xmlKey)
        {
            // AppSettingsReader.GetValue throws InvalidOperationException when the key is absent
            // or its value cannot be converted to T.
            T value = (T)appSettingsReader.GetValue(xmlKey, typeof(T));
            return value;
        }
    }
}
