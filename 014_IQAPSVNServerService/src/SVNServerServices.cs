using System;
using System.Collections.Generic;
using System.Net;
using SharpSvn;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;
using SharpSvn.Security;

namespace IQAPSVNServerService
{
    /// <summary>
    /// SVNサーバー機能を提供するクラス
    /// </summary>
    public class SVNServerServices : ISVNServerServices
    {
        #region パブリックメソッド
        /// <summary>
        /// 最新リビジョンを取得する
        /// </summary>
        /// <param name="repositoryID">レポジトリID</param>
        /// <param name="lastedRevision">[OUT]最新リビジョン</param>
        /// <returns>最新リビジョン取得処理の成否</returns>
        public bool GetLastedRevision(uint repositoryID, out Int64 lastedRevision)
        {
            // Stays -1 whenever the call fails before the server reports a revision.
            lastedRevision = -1L;

            try
            {
                using (SvnClient oClient = new SvnClient())
                {
                    oClient.Authentication.DefaultCredentials = GetSvnAuthentication();
                    oClient.Authentication.SslServerTrustHandlers += new EventHandler<SvnSslServerTrustEventArgs>(Authentication_SslServerTrustHandlers);

                    SvnInfoEventArgs oSvnInfoEventArgs;
                    oClient.GetInfo(GetRepositoryUrl(repositoryID), out oSvnInfoEventArgs);
                    lastedRevision = oSvnInfoEventArgs.Revision;
                }
            }
            catch
            {
                // Every failure becomes false, including a missing registry entry, an unreadable
                // password file and a server error.
                return false;
            }

            return true;
        }

        /// <summary>
        /// SVNRepository上のファイル取得
        /// </summary>
        /// <param name="relativeFilePaths">repositoryRootから見たパス</param>
        /// <param name="exportToFolderPath">ファイルを取得するフォルダのパス</param>
        /// <param name="revision">ファイルを取得する際のリビジョン</param>
        /// <param name="repositoryID">レポジトリID</param>
        /// <param name="useIncreaseSubFolder">取得時に関するファイルをすべて同一フォルダ内に取得するかどうかを設定してください(ケーブルパラメーター取得の取得先フォルダを作成る時に使用)</param>
        /// <returns>SVNRepository上のファイル取得処理の成否</returns>
        public bool ExportFileFromSVN(List<string> relativeFilePaths, string exportToFolderPath, Int64 revision, uint repositoryID, bool useIncreaseSubFolder = false)
        {
            try
            {
                using (SvnClient oClient = new SvnClient())
                {
                    // 認可を行うレポジトリを取得する
                    Uri repositoryRootUri = GetRepositoryUrl(repositoryID);

                    // フォルダを作る際に使用するインクリメント用数字
                    int iCount = 1;

                    oClient.Authentication.DefaultCredentials = GetSvnAuthentication();
                    oClient.Authentication.SslServerTrustHandlers += new EventHandler<SvnSslServerTrustEventArgs>(Authentication_SslServerTrustHandlers);

                    // The repository URL is joined to each path with no separator, so each
                    // relative path must begin with "/".
                    foreach (var relativeFilePath in relativeFilePaths)
                    {
                        // URLに特殊文字列が使用されている場合はエスケープシーケンスとして認識させるため、置換を行う
                        // %: "%25"へ
                        // #: "%23"へ
                        SvnUriTarget targetUri = new SvnUriTarget(new Uri(repositoryRootUri.AbsoluteUri + ConvertURLSpecialSymbol(relativeFilePath)), revision);
                        if (useIncreaseSubFolder)
                        {
                            // Each path goes to its own numbered subfolder, "1", "2" and so on, in
                            // list order. The counter only advances in this branch.
                            oClient.Export(targetUri, Path.Combine(exportToFolderPath, iCount.ToString()) + Path.DirectorySeparatorChar);

                            iCount ++;
                        }
                        else
                        {
                            // Without subfolders, every path is exported into the same target
                            // folder.
                            oClient.Export(targetUri, exportToFolderPath);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion
       

        #region 証明書検証チェック
        /// <summary>
        /// 自己証明書での認証処理
        /// </summary>
        /// <param name="sender">証明書要求の送信先オブジェクト</param>
        /// <param name="e">証明書のイベント引数</param>
        public void Authentication_SslServerTrustHandlers(object sender, SvnSslServerTrustEventArgs e)
        {
            // 証明書正当検証結果を「正当」として更新
            e.AcceptedFailures = e.Failures;

            // 証明書情報を永続的に記憶
            e.Save = true;
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 利用可能SVN Repository URL取得
        /// </summary>
        /// <param name="uiRepositoryID"></param>
        /// <returns>利用可能なSVN Repository URL</returns>
        private Uri GetRepositoryUrl(uint uiRepositoryID)
        {
            Uri oRepositoryUrl = null;

            RegistryKey rkSvnServer = Registry.LocalMachine.OpenSubKey(SVNSerSvcDef.REGISTRY_KEY_SVNSERVER);
            if (null != rkSvnServer)
            {
                // SVN Serverポート番号
                string sPort = (string)rkSvnServer.GetValue(SVNSerSvcDef.REGISTRY_VALUE_SVNSERVER_PORT);
                if (false == string.IsNullOrEmpty(sPort))
                {
                    string sRepositoryID = string.Empty;
                    // Repository 1 uses the bare "fenreVia" path, and any other ID is appended to
                    // it. For example, ID 2 gives ".../fenreVia2" and ID 0 gives ".../fenreVia0".
                    if (SVNSerSvcDef.SVNSERVICE_DEFAULT_REPOSITORYID != uiRepositoryID)
                    {
                        // レポジトリの場合はURLを分ける

                        // https://localhost:ポート番号/svn/fenreVia(repositoryID)
                        // ex) https://localhost:443/svn/fenreVia2
                        sRepositoryID = uiRepositoryID.ToString();
                    }

                    oRepositoryUrl = new Uri(string.Format(SVNSerSvcDef.SVNSERVICE_FORMAT_REPOSITORYPATH
                                                        , "localhost"
                                                        , sPort
                                                        , sRepositoryID));
                }
            }

            // This is null when the key or port value is absent. ExportFileFromSVN then throws on
            // AbsoluteUri and returns false.
            return oRepositoryUrl;
        }

        /// <summary>
        /// SVN認証情報を取得
        /// </summary>
        /// <returns>SVN認証情報</returns>
        private NetworkCredential GetSvnAuthentication()
        {
            // SVNサーバー(https)への接続時に必要なパスワードを取得する

            // パスワードファイルを開きパスワードを取得する
            string sPassword = string.Empty;

            // Program Data folderフルパス取得
            string commonApplicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // 接続するユーザーの認証情報を取得
            string sPasswordFilePath = Path.Combine(commonApplicationDataFolderPath, SVNSerSvcDef.PASSWORD_FILE_RELATIVE_PATH);

            if (File.Exists(sPasswordFilePath))
            {
                // 行ごとに格納
                string[] arrPasswordFile = File.ReadAllLines(sPasswordFilePath);

                // 5行目の末尾8文字をパスワードとして取得
                sPassword = arrPasswordFile[SVNSerSvcDef.SVN_PASSWORD_LINE].Substring(arrPasswordFile[SVNSerSvcDef.SVN_PASSWORD_LINE].Length - SVNSerSvcDef.SVN_PASSWORD_LENGTH, SVNSerSvcDef.SVN_PASSWORD_LENGTH);
            }

            // If the file is missing, the default user is still sent with an empty password.
            return (new NetworkCredential(SVNSerSvcDef.SVNSERVICE_DEFAULT_USERID, sPassword));
        }

        /// <summary>
        /// URLに特殊文字列が使用されている場合はエスケープシーケンスとして認識させるため、置換を行う
        /// </summary>
        /// <param name="sUrl">URL</param>
        private string ConvertURLSpecialSymbol(string sUrl)
        {
            string sRet = sUrl;
            // %: "%25"へ
            // #: "%23"へ
            // $: "%24"へ
            if (0 <= sUrl.IndexOf("%"))
            {
                // "%" must be escaped first so the "%" in "%23" and "%24" is not escaped again.
                sRet = sRet.Replace("%", "%25");
            }
            if (0 <= sUrl.IndexOf("#"))
            {
                sRet = sRet.Replace("#", "%23");
            }
            if (0 <= sUrl.IndexOf("$"))
            {
                sRet = sRet.Replace("$", "%24");
            }
            return sRet;
        }
        #endregion

    }
}
