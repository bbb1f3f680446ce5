namespace IQAPDBService
{
    /// <summary>
    /// DBサービスライブラリ定義クラス
    /// </summary>
    public class DBServiceDef
    {
        #region "DB固定値"
        // DB接続関連

        ///<summary>DB接続プロバイダーインバリアント名</summary>
	    internal const string DBSERVICE_DEFAULT_PROVIDERINVARIANTNAME = "Npgsql";

	    /// <summary> DB接続スキーマ</summary>
	    internal const string DBSERVICE_DEFAULT_SCHEMA = "fenrevia";
	
		/// <summary>
		/// DB接続サーバ名
		/// </summary>
		internal const string DBSERVICE_DEFAULT_SERVERNAME = "localhost";

		/// <summary>
		/// DB接続ユーザID
		/// </summary>
		internal const string DBSERVICE_DEFAULT_USERID = "MAPUSER";

		/// <summary>
		/// DB接続データベース名
		/// </summary>
		internal const string DBSERVICE_DEFAULT_DATABASE = "db_fenrevia{0}";		// DB名にはリポジトリIDを付与する

		/// <summary> DB接続リポジトリID</summary>
		internal const uint DBSERVICE_DEFAULT_REPOSITORYID = 1;

        /// <summary> メジャーバージョン情報</summary>
	    internal const string DBINFO_INFONAME_DBVERSION = "DBVersion";

        /// <summary>Step2導入前のSVNリビジョン番号の取得用キー文字列</summary>
		internal const string DBINFO_INFONAME_SVNREVISION_BEFORESTEP2 = "SvnRevisionBeforeStep2";

		/// <summary>最小プールサイズのデフォルト値</summary>
		internal const uint DBSERVICE_MINPOOLSIZE_DEFAULT = 0;

		/// <summary>接続プーリングの最大生存時間の無効値</summary>
		internal const uint DBSERVICE_CONNECTIONLIFETIME_INVALID = 0xffffffff;

		/// <summary>接続プーリングの最大生存時間のデフォルト値</summary>
		internal const uint DBSERVICE_CONNECTIONLIFETIME_DEFAULT = 360;

		/// <summary>接続プーリングの最大生存時間(起動時値)</summary>
		internal const uint DBSERVICE_CONNECTIONLIFETIME_STARTUP = 2;
                
        /// <summary>
        /// パスワードファイルの相対パス
        /// </summary>
        internal const string PASSWORD_FILE_RELATIVE_PATH = @"ELVIVIA\iQAppPortal\Data\Server\iQAppPortal.txt";

        /// <summary>
        /// DBパスワードの記載行（5行目）
        /// </summary>
        internal const int DB_PASSWORD_LINE = 4;

        /// <summary>
        /// DBパスワードの長さ
        /// </summary>
        internal const int DB_PASSWORD_LENGTH = 8;
        #endregion
    }
}
