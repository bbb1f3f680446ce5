namespace IQAPWCFService
{
    /// <summary>
    /// サービス定義
    /// </summary>
    public static class Def
    {
        /// <summary>
        /// サービス開始時のDB確認結果（APServerFunctionService.MigrateDB）
        /// </summary>
        public enum RESULT_CD : uint
        {
            /// <summary>全リポジトリのDBが最新（マイグレーション不要）</summary>
            NORMAL = 0x00000001,
            /// <summary>DBをマイグレーションした（MAPDBMigratorの成功コード）</summary>
            UPDATE_V2 = (uint)FENREVIAServerLogic.EnReturnCode.RETURN_MIGRATION_OK,
            /// <summary>クライアントのバージョンがサーバと異なる</summary>
            VERSION_MISMATCH = 0x06000401,
        }
    }
}
