using System;
using System.Collections.Generic;

namespace IQAPSVNServerService
{
    /// <summary>
    /// SVNサーバー機能を提供するInterface;
    /// </summary>
    public interface ISVNServerServices
    {
        /// <summary>
        /// 最新リビジョンを取得する
        /// </summary>
        /// <param name="repositoryID">レポジトリID</param>
        /// <param name="lastedRevision">[OUT]最新リビジョン</param>
        /// <returns>最新リビジョン取得処理の成否</returns>
        bool GetLastedRevision(uint repositoryID, out Int64 lastedRevision);

        /// <summary>
        /// SVNRepository上のファイル取得
        /// </summary>
        /// <param name="relativeFilePaths">repositoryRootから見たパス</param>
        /// <param name="exportToFolderPath">ファイルを取得するフォルダのパス</param>
        /// <param name="revision">ファイルを取得する際のリビジョン</param>
        /// <param name="repositoryID">レポジトリID</param>
        /// <param name="useIncreaseSubFolder">取得時に関するファイルをすべて同一フォルダ内に取得するかどうかを設定してください(ケーブルパラメーター取得の取得先フォルダを作成る時に使用)</param>
        /// <returns>SVNRepository上のファイル取得処理の成否</returns>
        bool ExportFileFromSVN(List<string> relativeFilePaths, string exportToFolderPath, Int64 revision, uint repositoryID,bool useIncreaseSubFolder = false);

    }
}
