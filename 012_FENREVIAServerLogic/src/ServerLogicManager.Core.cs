using System;
using System.Collections.Generic;
using System.IO;
using IQAPDBService.Migrations;

namespace FENREVIAServerLogic
{
    /// <summary>
    /// サーバ内部ロジック管理クラス（フィールド・生成・破棄・作業ファイル操作）
    /// </summary>
    public partial class ServerLogicManager : IDisposable
    {
        /// <summary>タグ仕様バージョン（オブジェクト情報に指定がない場合の既定値）</summary>
        private const string TAG_SPEC_VERSION = "1.00";

        /// <summary>PostgreSQLのポート番号</summary>
        private uint m_uiPostgrePort;

        /// <summary>リポジトリID</summary>
        private uint m_uiRepositoryID;

        /// <summary>削除オブジェクトに振る仮オブジェクトID（DBのIDと重ならない負の値から振る）</summary>
        private long m_lTempObjectID = -1000000;

        /// <summary>マイグレーションを行うバージョン（1バージョンずつ順に実行する）</summary>
        private readonly List<MAPDBMigrator.EnMigrationTargets> m_migrateVersions = new List<MAPDBMigrator.EnMigrationTargets>
        {
            MAPDBMigrator.EnMigrationTargets.DBVersion2,
            MAPDBMigrator.EnMigrationTargets.DBVersion3,
        };

        /// <summary>DBがマイグレーションターゲットのバージョンと異なる場合の結果コード（次のバージョンへ進む）</summary>
        private readonly List<uint> m_migrateContinueCodes = new List<uint>
        {
            (uint)EnReturnCode.RETURN_MIGRATION_DB_RANGE_UPPER,
            (uint)EnReturnCode.RETURN_MIGRATION_DB_RANGE,
        };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uiPostgrePort">PostgreSQLのポート番号</param>
        /// <param name="uiRepositoryID">リポジトリID</param>
        public ServerLogicManager(uint uiPostgrePort, uint uiRepositoryID)
        {
            // Only the port and repository ID are kept. Each operation opens and disposes its own
            // connection with them.
            m_uiPostgrePort = uiPostgrePort;
            m_uiRepositoryID = uiRepositoryID;
        }

        /// <summary>
        /// 破棄（接続は各処理内で開閉するため、保持する資源はない）
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// byte配列からファイルを作成する
        /// </summary>
        protected void CreateFile(string strFilePath, byte[] byData)
        {
            // WriteAllBytes creates or overwrites the file, and it throws if the folder does not
            // exist.
            File.WriteAllBytes(strFilePath, byData);
        }

        /// <summary>
        /// ファイルをbyte配列化する
        /// </summary>
        protected void CreateFileBytes(string strFilePath, out byte[] byData)
        {
            byData = File.ReadAllBytes(strFilePath);
        }

        /// <summary>
        /// ファイルを削除する
        /// </summary>
        protected void DeleteFile(string strFilePath)
        {
            if (File.Exists(strFilePath))
            {
                // Deleting only a file that exists means a repeat call does nothing. A file held
                // open elsewhere still throws.
                File.Delete(strFilePath);
            }
        }

        /// <summary>
        /// フォルダを中身ごと削除する
        /// </summary>
        protected void DeleteFolder(string strFolderPath)
        {
            // A null or empty path is ignored, so a finally block may pass a path that was never
            // assigned.
            if (!string.IsNullOrEmpty(strFolderPath) && Directory.Exists(strFolderPath))
            {
                // The recursive delete also removes the numbered subfolders and any files left in
                // them.
                Directory.Delete(strFolderPath, true);
            }
        }
    }
}
