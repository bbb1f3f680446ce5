namespace IQAPSVNService
{
    /// <summary>
    /// SVNサービス定義
    /// </summary>
    internal static class SVNDefine
    {
        /// <summary>
        /// PureSVNの復帰コード(SVNServiceManagerの結果コードと同じ値)
        /// </summary>
        internal enum SVNReturnCode : uint
        {
            /// <summary>正常</summary>
            OK = 1u,
            /// <summary>引数不正(コミット対象なし)</summary>
            BadParameter = 33554445u,
            /// <summary>例外発生(システムエラー)</summary>
            Exception = 33554435u,
            /// <summary>クリーンアップ失敗</summary>
            CLEANUP_FAILED = 33554443u,
        }
    }
}
