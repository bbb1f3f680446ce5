namespace IQAPSVNServerService
{
    /// <summary>
    /// SVNサービス定数
    /// </summary>
    class SVNSerSvcDef
    {
        /// <summary>
        /// SVNサービスデフォルトユーザID
        /// </summary>
        internal const string SVNSERVICE_DEFAULT_USERID = "MAPUSER";

        /// <summary>
        /// SVNレポジトリパスフォーマット
        /// </summary>
        internal const string SVNSERVICE_FORMAT_REPOSITORYPATH = "https://{0}:{1}/svn/fenreVia{2}";

        /// <summary>
        /// SVNサービスデフォルトレポジトリID
        /// </summary>
        internal const int SVNSERVICE_DEFAULT_REPOSITORYID = 1;

        /// <summary>
        /// SVN Serverレジストリキー
        /// </summary>
        internal const string REGISTRY_KEY_SVNSERVER = @"SOFTWARE\VisualSVN\VisualSVN Server";

        /// <summary>
        /// Portサーバーポート番号
        /// </summary>
        internal const string REGISTRY_VALUE_SVNSERVER_PORT = "ServerPort";

        /// <summary>
        /// パスワードファイルの相対パス
        /// </summary>
        internal const string PASSWORD_FILE_RELATIVE_PATH = @"ELVIVIA\iQAppPortal\Data\Server\iQAppPortal.txt";

        /// <summary>
        /// パスワードファイル行位置
        /// </summary>
        internal const int SVN_PASSWORD_LINE = 4;

        /// <summary>
        /// SVNパスワードの長さ
        /// </summary>
        internal const int SVN_PASSWORD_LENGTH = 8;
    }
}
