/*
 * Wraps one SharpSvn client to run working-copy and repository operations: checkout, lock, update,
 * add, delete, copy, move, commit, resolve, revert, export, listing and history queries. Each
 * operation reports a bool plus a numeric result code. Most public operations follow the same
 * order: TryCleanUp drains the recorded clean-up folders, the shared client is created on first
 * use, the SharpSvn call runs, and on an SvnException the root-cause message goes to
 * ChangeErrorCode and SetCleanUpPath so a more specific code is returned and damaged folders are
 * retried on the next call. Repository URLs are built from the server, port and repository ID
 * fields, which ChangePrimaryServer replaces. Status and revision lookups first consult path-keyed
 * caches, and the history methods walk one log collection recursively through copies, replacements
 * and folder moves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SharpSvn;
using SharpSvn.Security;
using MiroMex.DataModel;
using MiroMex.Def;
using MiroMex.Utility;
using System.Collections.Concurrent;
using IQAPSVNService.Caches;

namespace IQAPSVNService
{
    /// <summary>SVNの実行クラス</summary>
    public class SVNServiceManager
    {
        #region 定数定義

        /// <summary>管理用フォルダ名称</summary>
        private const string SVN_MANAGEMENT_FOLDER_NAME = ".svn";

        /// <summary>add</summary>
        private const string SVN_MANAGEMENT_ACTION_ADD = "Add";

        /// <summary>delete</summary>
        private const string SVN_MANAGEMENT_ACTION_DELETE = "Delete";

        /// <summary>modify</summary>
        private const string SVN_MANAGEMENT_ACTION_MODIFY = "Modify";

        /// <summary>DataFile</summary>
        private const string SVN_MANAGEMENT_DATAFILE_NAME = "fenreViaData";

        /// <summary>SVNパス区切り文字</summary> 
        private const char SVN_PATH_SEPARATOR = '/';

        /// <summary>Windowsパス区切り文字</summary>
        private const char WINDOWS_PATH_SEPARATOR = '\\';

        /// <summary>小文字での変更</summary>
        private const string SVN_ACTION_MODIFY = "1_Modify";

        /// <summary>小文字での追加</summary>
        private const string SVN_ACTION_ADD = "2_Add";

        /// <summary>小文字での削除</summary>
        private const string SVN_ACTION_DELETE = "3_Delete";

        /// <summary>URLをSSLで表象する文字</summary>
        private const string SVN_URL_S = "s";

        /// <summary>URLSSL文字の記号</summary>
        private const string SVN_URL_SYMBOL = ":";

        /// <summary>プロジェクトフォルダ名</summary>
        private const string OBJECT_PROJECT_FOLDER = "$_CPRJ_$";

        /// <summary>オブジェクトファイルの拡張子</summary>
        private const string OBJECT_FILE_EXTENSION = ".fenrevia";

        /// <summary>リビジョン指定なし</summary>
        private const long NO_REVISION = -1L;

        /// <summary>ポート指定なし</summary>
        private const int PORT_NONE = -1;

        /// <summary>既定のリポジトリID</summary>
        private const int REPOSITORY_01 = 1;

        /// <summary>状態：取得不可</summary>
        private const int STATE_UNAVAILABLE = 0;

        /// <summary>状態：存在しない</summary>
        private const int STATE_NOT_EXISTS = 1;

        /// <summary>状態：登録なし</summary>
        private const int STATE_NOT_REGISTERED = 3;

        /// <summary>コンフリクト解消種別：リポジトリ側を採用</summary>
        private const int CONFLICT_TYPE_THEIRS_FULL = 1;

        /// <summary>SVNアイテム種別：フォルダ</summary>
        private const int SVN_ITEM_TYPE_FOLDER = 2;

        /// <summary>サーバ接続不可を示すAPRエラーコード</summary>
        private const int APR_ERROR_CONNECTION_FAILED = 120112;

        /// <summary>サーバ接続拒否を示すエラーコード</summary>
        private const int ERROR_CONNECTION_REFUSED = 730061;

        /// <summary>
        /// Result codes written to the out code parameters. Only RESULTCODE_SUCCESS_OK means
        /// success, and callers compare against these exact values. A false return can still come
        /// with RESULTCODE_SUCCESS_OK where a method exits early without setting a code, so the
        /// bool and the code must be read together.
        /// </summary>
        private const uint RESULTCODE_SUCCESS_OK = 1u;
        private const uint RESULTCODE_ERROR_NETWORK = 33554433u;
        private const uint RESULTCODE_ERROR_SVN_LOCK = 33554434u;
        private const uint RESULTCODE_ERROR_SYSTEM = 33554435u;
        private const uint RESULTCODE_ERROR_SVN_CHECKOUT = 33554436u;
        private const uint RESULTCODE_ERROR_SVN_FILE_OPERATION = 33554437u;
        private const uint RESULTCODE_ERROR_SVN_UPDATE = 33554438u;
        private const uint RESULTCODE_ERROR_SVN_PROPERTY = 33554439u;
        private const uint RESULTCODE_ERROR_SVN_UNLOCK = 33554440u;
        private const uint RESULTCODE_ERROR_SVN_RESOLVE = 33554441u;
        private const uint RESULTCODE_ERROR_SVN_REVERT = 33554442u;
        private const uint RESULTCODE_ERROR_SVN_CLEANUP = 33554443u;
        private const uint RESULTCODE_ERROR_SVN_LOG = 33554444u;
        private const uint RESULTCODE_ERROR_SVN_GET_PROPERTY = 33554446u;
        private const uint RESULTCODE_ERROR_SVN_EXPORT = 33554448u;
        private const uint RESULTCODE_ERROR_SVN_UPDATE_NO_TARGET = 33554449u;
        private const uint RESULTCODE_ERROR_SVN_UPDATE_OBJECT = 33554450u;
        private const uint RESULTCODE_ERROR_SVN_FOLDER_ALREADY_EXIST_ANOTHER = 33554452u;
        private const uint RESULTCODE_ERROR_FILE_ACCESS_PRIVILEGES = 33554453u;
        private const uint RESULTCODE_ERROR_ANOTHER_PROCESS_USING = 33554454u;
        private const uint RESULTCODE_ERROR_SVN_NOT_WORKING_COPY = 33554455u;
        private const uint RESULTCODE_ERROR_SVN_UNIQUE_NAMES_EXHAUSTED = 33554456u;
        private const uint RESULTCODE_ERROR_SVN_MOVERENAME = 33554457u;
        private const uint RESULTCODE_ERROR_SVN_WC_PATH_NOT_EXIST = 33554464u;
        private const uint RESULTCODE_ERROR_SVN_COMMAND = 16777228u;
        private const uint RESULTCODE_WARNING_SVN_NOT_WORKING_COPY = 16777239u;
        private const uint RESULTCODE_ERROR_COMMIT_NOT_UP_TO_DATE = 16777241u;
        private const uint RESULTCODE_ERROR_SVN_GET_FILE_VERSION = 67108868u;
        private const uint RESULTCODE_ERROR_FOLDER_VERIFY = 67108873u;

        #endregion

        #region フィールド

        /// <summary>継続接続用clientインスタンス</summary>
        private SvnClient client;

        /// <summary>リポジトリID</summary>
        private int m_iRepositoryID = REPOSITORY_01;

        /// <summary>通信先サーバアドレス</summary>
        private string m_strServerName;

        /// <summary>ポート番号</summary>
        private int m_iPort;

        /// <summary>clean upが必要なパスのコレクション</summary>
        private List<string> m_CleanUpPathList;

        /// <summary>ノード種別変換テーブル</summary>
        private readonly System.Collections.ObjectModel.ReadOnlyDictionary<SvnNodeKind, SvnGetInfo.NodeKindType> NodeKindConvertTable = new System.Collections.ObjectModel.ReadOnlyDictionary<SvnNodeKind, SvnGetInfo.NodeKindType>(
                                                                                                              new Dictionary<SvnNodeKind, SvnGetInfo.NodeKindType>() {
                                                                                                                  { SvnNodeKind.None, SvnGetInfo.NodeKindType.None },
                                                                                                                  { SvnNodeKind.File, SvnGetInfo.NodeKindType.File },
                                                                                                                  { SvnNodeKind.Directory, SvnGetInfo.NodeKindType.Directory },
                                                                                                                  { SvnNodeKind.Unknown, SvnGetInfo.NodeKindType.Unknown }
                                                                                                              });

        /// <summary>Svnサービスのマネージ用キャッシュ</summary>
        private readonly SVNServiceCacheManager m_cacheMng = new SVNServiceCacheManager();

        /// <summary>
        /// Three path-keyed caches, consulted first by GetStatus, GetWorkAreaFileRevision and
        /// GetRepoFileRevision. Each is built with its own common.SvnServiceManagerCache setting
        /// and registered with m_cacheMng in the constructor, which is the manager whose settings
        /// ResetCacheSettings replaces.
        /// </summary>
        private readonly SVNServiceCachePathKey<int> m_getStatusCache = new SVNServiceCachePathKey<int>(common.SvnServiceManagerCache.GetStatus);
        private readonly SVNServiceCachePathKey<long> m_getWorkAreaFileRevisionCache = new SVNServiceCachePathKey<long>(common.SvnServiceManagerCache.GetWorkAreaFileRevision);
        private readonly SVNServiceCachePathKey<long> m_getRepoFileRevisionCache = new SVNServiceCachePathKey<long>(common.SvnServiceManagerCache.GetRepoFileRevision);

        #endregion

        /// <summary>Constructor</summary>
        public SVNServiceManager(string strServerName, int iPort, int iRepositoryID)
        {
            // サーバアドレスをセット
            m_strServerName = strServerName;
            // ポート番号をセット
            m_iPort = iPort;
            // clean up用パスコレクションの初期化
            m_CleanUpPathList = new List<string>();
            // リポジトリIDの設定
            m_iRepositoryID = iRepositoryID;

            // キャッシュクラスの登録
            RegisterCacheToManager();
        }

        /// <summary>キャッシュクラスをマネージャに登録</summary>
        private void RegisterCacheToManager()
        {
            // 状態取得
            m_cacheMng.RegisterCacheClass(m_getStatusCache);
            // 作業エリアのファイルリビジョン取得
            m_cacheMng.RegisterCacheClass(m_getWorkAreaFileRevisionCache);
            // リポジトリのファイルリビジョン取得
            m_cacheMng.RegisterCacheClass(m_getRepoFileRevisionCache);
        }

        /// <summary>SVNサーバ接続チェック</summary>
        public bool CheckSVNConnection(out uint uiReturnCode)
        {
            // This overload always calls CreateSVNClient, which disposes any existing client. A
            // successful check therefore leaves a newly created client with fresh credentials that
            // every later operation reuses.
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            try
            {
                // 現在確立している接続ではなく
                // 新規に接続を確立する
                bResult = CreateSVNClient(out uiReturnCode);
                // Only one log entry is requested from the repository root. This still needs the
                // server, the credentials and the repository to answer. A false return from GetLog
                // is passed through with the success code left in place.
                if (bResult)
                {
                    // Logを最初の1つだけ
                    Uri cmdLineUri = new Uri(GetSVNRepository());
                    SvnLogArgs args = new SvnLogArgs();
                    args.Limit = 1;

                    // Logを取得する
                    Collection<SvnLogEventArgs> logList;
                    bResult = client.GetLog(cmdLineUri, args, out logList);
                }

            }
            catch (SvnException)
            {
                // Any SvnException from client creation or the log request is reported as a
                // network error. Other exceptions are reported as a system error, for example a
                // UriFormatException when the server name or port gives an invalid URL.
                uiReturnCode = RESULTCODE_ERROR_NETWORK;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            return bResult;

        }
        
        /// <summary>SVNサーバ接続チェック</summary>
        public bool CheckSVNConnection(string strServerAddress, int iPort, int iRepositoryID, out uint uiReturnCode)
        {
            // Unlike the first overload, this one checks the server given in the arguments without
            // touching m_strServerName or m_iPort. It reuses the current client and creates one
            // only if none exists yet.
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (bResult)
                {
                    // Logを最初の1つだけ
                    Uri cmdLineUri = new Uri(GetSVNRepository(strServerAddress, iPort, iRepositoryID));
                    SvnLogArgs args = new SvnLogArgs();
                    args.Limit = 1;

                    // Logを取得する
                    Collection<SvnLogEventArgs> logList;

                    bResult = client.GetLog(cmdLineUri, args, out logList);
                   
                }
                else
                {
                    // A failed client creation is reported here as a network error, which replaces
                    // the system code that CreateSVNClient set.
                    uiReturnCode = RESULTCODE_ERROR_NETWORK;

                }
                

            }
            catch (SvnException)
            {
                uiReturnCode = RESULTCODE_ERROR_NETWORK;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            return bResult;

        }

        /// <summary>SVNチェックアウト</summary>
        public bool CheckOut(string strPath, out uint uiReturnCode)
        {
            // An empty address together with PORT_NONE makes the full overload fall back to
            // GetSVNRepository(), the URL built from the fields.
            return CheckOut(string.Empty, PORT_NONE, strPath, m_iRepositoryID, out uiReturnCode);
        }

        /// <summary>
        /// Makes sure strPath is a working copy of the requested repository. A folder already
        /// inside a working copy is only checked against the expected repository and URL. Any other
        /// folder gets an empty-depth checkout, and the management data file is then exported into
        /// it when the repository has one.
        /// </summary>
        public bool CheckOut(string strServerAddress, int iPort, string strPath, int iRepositoryID, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
               if (!bResult)
                {
                    return bResult;
                }                

                // clean up動作
                // clean upに失敗した($_svnフォルダ以下のデータに異常がある)
                bResult = CleanUp(strPath, out uiReturnCode);
                // When clean-up of an existing working copy fails with
                // RESULTCODE_ERROR_SVN_CLEANUP, the checkout stops there. Other false results from
                // CleanUp, such as a failed client creation, fall through.
                if (!bResult && RESULTCODE_ERROR_SVN_CLEANUP == uiReturnCode)
                {
                    return bResult;
                }

                // 作業コピーではない場合は処理を続行
                if (!bResult && RESULTCODE_WARNING_SVN_NOT_WORKING_COPY == uiReturnCode)
                {
                    // A folder that is not yet a working copy is what a fresh checkout starts
                    // from, so the warning from CleanUp is cleared and the checkout continues.
                    bResult = true;
                    uiReturnCode = RESULTCODE_SUCCESS_OK;
                }

                // checkout先ローカルパスが作業エリア配下に存在するかチェック
                Uri wcRoot = client.GetRepositoryRoot(strPath);

                // A non-null repository root means strPath already lies inside a working copy.
                // This branch only verifies that working copy and never checks out again.
                if (null != wcRoot)
                {
                    // 「strPath(パス名)」配下に「.svn」が存在し、SVN作業フォルダ配下に存在する場合
                    // 再チェックアウトかチェックする
                    Guid wcID; // ローカルフォルダのリポジトリID
                    Guid uriID; // ローカルフォルダから取得した作業エリアフォルダのリポジトリID

                    // wcID is read from the local path and uriID from the root URL that the path
                    // reports. Failing to read the local ID is a checkout error. Failing to read
                    // the root URL's ID, or getting a different ID, means the folder belongs to
                    // another repository.
                    bResult = client.TryGetRepositoryId(strPath, out wcID);
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_CHECKOUT;
                        return false;
                    }

                    bResult = client.TryGetRepositoryId(wcRoot, out uriID);
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_FOLDER_ALREADY_EXIST_ANOTHER;
                        return false;
                    }

                    // リポジトリIDが一致しない
                    if (!uriID.Equals(wcID))
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_FOLDER_ALREADY_EXIST_ANOTHER;
                        return false;
                    }

                    //指定のRepositoryUrl取得
                    SvnUriTarget uri = null;
                    // Same rule as the checkout branch: an empty address or PORT_NONE selects the
                    // URL from the fields. A null address throws inside Equals and ends in the
                    // general catch as a system error.
                    if (strServerAddress.Equals(string.Empty) ||
                        PORT_NONE == iPort)
                    {
                        uri = new SvnUriTarget(GetSVNRepository());
                    }
                    else
                    {
                        uri = new SvnUriTarget(GetSVNRepository(strServerAddress, iPort, iRepositoryID));
                    }

                    // リポジトリのURLが一致しない場合
                    string uriTarget = uri.Uri.AbsoluteUri.Trim('/');
                    string wcTagetUri = wcRoot.AbsoluteUri.Trim('/');
                    if (wcTagetUri.Equals(uriTarget))
                    {
                        return true;
                    }
                    else
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_FOLDER_ALREADY_EXIST_ANOTHER;
                        return false;
                    }
                }
                else
                {
                    //指定のRepositoryUrl取得
                    SvnUriTarget uri = null;
                    // tmpfileFullPathUrl stays empty on the default route. ExistsFile and Export
                    // treat an empty repository argument as GetSVNRepository(), so both routes
                    // query the repository that was just checked out.
                    string tmpfileFullPathUrl = string.Empty;
                    if (strServerAddress.Equals(string.Empty) ||
                        PORT_NONE == iPort)
                    {
                        uri = new SvnUriTarget(GetSVNRepository());
                    }
                    else
                    {
                        tmpfileFullPathUrl = GetSVNRepository(strServerAddress, iPort, iRepositoryID);
                        uri = new SvnUriTarget(tmpfileFullPathUrl);
                    }

                    //指定のRepositoryにcheck out
                    SvnCheckOutArgs args = new SvnCheckOutArgs();
                    // Empty depth creates only the root folder of the working copy. Its contents
                    // come later through UpdateFileData or UpdateFodlerFormatFileData, which first
                    // bring in intermediate folders at empty depth.
                    args.Depth = SvnDepth.Empty;
                    bResult = client.CheckOut(uri, strPath, args);
                    // check outに失敗の場合
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_CHECKOUT;
                    }
                    else
                    {
                        bool bExists = false;
                        // 管理データファイルが存在するかチェックする
                        bResult = ExistsFile(SVN_MANAGEMENT_DATAFILE_NAME, out bExists, out uiReturnCode, tmpfileFullPathUrl);
                        if (bResult)
                        {
                            if (bExists)
                            {
                                Export(SVN_MANAGEMENT_DATAFILE_NAME, strPath, NO_REVISION, true, out uiReturnCode, tmpfileFullPathUrl);
                            }
                        }

                        // Success is reported even when ExistsFile or Export failed. This line
                        // overwrites any code those calls set.
                        uiReturnCode = RESULTCODE_SUCCESS_OK;
                    }                    
                }

            }
            catch (SvnObstructedUpdateException ex)
            {
                // SVN_ERR_WC_OBSTRUCTED_UPDATE is reported with the same code as a folder that
                // already belongs to another repository. Any other obstructed-update code is a
                // system error.
                if (ex.SvnErrorCode == SvnErrorCode.SVN_ERR_WC_OBSTRUCTED_UPDATE)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_FOLDER_ALREADY_EXIST_ANOTHER;
                }
                else
                {
                    uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                }
                bResult = false;
            }
            catch 
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            return bResult;
        }

        /// <summary>フォルダ配下のプロパティ設定　配下はDepthInfinity</summary>
        public bool SetProperty_DepthInfinity(string strDirectory, string strPropName, string strValue, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }
                // 配下の階層すべてにプロパティを設定
                SvnSetPropertyArgs args = new SvnSetPropertyArgs();
                // Infinity depth applies the property to strDirectory and to every versioned item
                // below it in a single call. SetProperty below changes only the one path it is
                // given.
                args.Depth = SvnDepth.Infinity;
                bResult = client.SetProperty(strDirectory, strPropName, strValue, args);

                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_PROPERTY;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;

        }

        /// <summary>プロパティ設定</summary>
        public bool SetProperty(string strFilePath, string strPropName, string strValue, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // プロパティを設定
                bResult = client.SetProperty(strFilePath, strPropName, strValue);

                // The single-path overload uses SharpSvn's default arguments. A false return is
                // reported as RESULTCODE_ERROR_SVN_PROPERTY, and any exception as a system error.
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_PROPERTY;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            return bResult;
        }

        /// <summary>特定ノードのプロパティ情報取得</summary>
        public bool GetProperty(string strFilePath, string strName, out string strValue, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            strValue = string.Empty;

            bool bResult = true;

            // The property is read from the repository node (repository URL joined with
            // strFilePath), not from the working copy. Local property edits that are not yet
            // committed are therefore not seen.
            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // 取得対象のファイルパスをセット
                SvnUriTarget target = new SvnUriTarget(Path.Combine(GetSVNRepository(), strFilePath));
                
                // プロパティ値の取得
                bResult = client.GetProperty(target, strName, out strValue);
                
                // A false return from GetProperty leaves strValue as set by SharpSvn and reports
                // RESULTCODE_ERROR_SVN_GET_PROPERTY. No clean-up or message check runs for this
                // method.
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_GET_PROPERTY;
                }

            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;

        }
        
        /// <summary>ファイルロックメソッド</summary>
        public bool LockFiles(List<string> strFilePathList, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;
            List<string> lockedFilePathList = new List<string>();

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            // Any folder still recorded as needing clean-up blocks the lock. The code returned is
            // whatever TryCleanUp set, which can be the not-working-copy warning.
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                // 接続に失敗の場合
                if (!bResult)
                {
                    // 処理を抜ける
                    return bResult;
                }

                // Argsの作成
                SvnLockArgs args = new SvnLockArgs();

                // strFileListのパスがファイルの場合、ファイルパスコレクションに設定
                var targetList = strFilePathList.Where(c => !Directory.Exists(c) && File.Exists(c)).ToList();
                // Only paths that exist as files are locked; directories and missing paths are
                // dropped without notice. When none remain, Lock is never called and the method
                // reports success. The same list is kept for the rollback below.
                lockedFilePathList.AddRange(targetList);

                if (targetList.Any())
                {
                    // ロック
                    bResult = client.Lock(targetList, args);
                }

                // A false return from Lock without an exception gives RESULTCODE_ERROR_SVN_LOCK.
                // That value then also triggers the rollback below.
                if (!bResult) { uiReturnCode = RESULTCODE_ERROR_SVN_LOCK; }
            }
            catch (SvnException ex)
            {
                // ChangeErrorCode searches the root-cause message, not the top-level one, for
                // 'readonly' and for file paths. Without a root cause strMessage stays empty, no
                // message check runs, and the code stays a plain system error.
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                // The full input list, directories included, is passed on so that paths named in
                // the message can be matched and opened to tell access-denied from in-use files.
                ChangeErrorCode(strMessage, svnException, strFilePathList, ref uiReturnCode);
            }

            // ロック中断・失敗時はロック対象をアンロックする
            if (!bResult)
            {
                // Rollback: every file that was submitted for locking is unlocked, including ones
                // the failed call may never have locked. Unlock failures are collected and their
                // exceptions swallowed, so the caller still sees the original failure code.
                List<string> failToUnlockFile = new List<string>();
                foreach (var lockedFilePath in lockedFilePathList)
                {
                    try
                    {
                        var unlockResult = client.Unlock(lockedFilePath);
                        if (!unlockResult)
                        {
                            failToUnlockFile.Add(lockedFilePath);
                        }
                    }
                    catch
                    {
                        failToUnlockFile.Add(lockedFilePath);
                    }
                }
            }

            return bResult;
        }

        /// <summary>ファイルの状態取得</summary>
        public bool GetStatus(string strFilePath, out int iStatue, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;

            // ローカルファイルの状態
            SvnStatus tmpstatus = SvnStatus.Zero;
            iStatue = STATE_UNAVAILABLE;

            Collection<SvnStatusEventArgs> svnStatusEventArgsCol = new Collection<SvnStatusEventArgs>();

            int cacheValue = 0;
            // A cached status skips everything else, including TryCleanUp and client creation. It
            // is returned with true and the success code.
            if (m_getStatusCache.ReadCache(strFilePath, out cacheValue))
            {
                iStatue = cacheValue;
                return true;
            }

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }

                if (!bResult)
                {
                    return bResult;
                }

                // The existence check runs on the local disk, so a path deleted locally is
                // reported without asking SVN.
                bool bExists = (File.Exists(strFilePath) || Directory.Exists(strFilePath));

                // 存在しない場合、「NotExists」をリターン
                if (!bExists)
                {
                    // This early return leaves the method before AddCache, so STATE_NOT_EXISTS
                    // from here is never cached and the path is checked again on every call.
                    iStatue = STATE_NOT_EXISTS;
                    return bResult;
                }

                // ファイルの状態を取得
                bResult = client.GetStatus(strFilePath, out svnStatusEventArgsCol);


                // An empty collection from a successful call means SVN returned no entry for the
                // path and gives STATE_NOT_REGISTERED. A false return leaves iStatue at
                // STATE_UNAVAILABLE.
                if (bResult && 0 < svnStatusEventArgsCol.Count)
                {
                    // フォルダの場合、コンテンツステータス
                    if (Directory.Exists(strFilePath))
                    {
                        tmpstatus = svnStatusEventArgsCol[0].LocalContentStatus;

                        // フォルダ配下のファイルの中で、コンフリクトファイルが存在する場合
                        foreach (var item in svnStatusEventArgsCol)
                        {
                            if (item.Conflicted)
                            {
                                tmpstatus = SvnStatus.Conflicted;
                            }
                        }
                    }
                    // 上記以外はローカルステータス
                    else
                    {
                        // For a directory, the first entry's content status is taken and then
                        // replaced by Conflicted if any returned entry is conflicted. A file uses
                        // the text status of its first entry. The SvnStatus value is returned cast
                        // to int.
                        tmpstatus = svnStatusEventArgsCol[0].LocalTextStatus;

                    }
                    // SvnStatusをintに変換
                    iStatue = (int)tmpstatus;
                }
                else if (bResult)
                {
                    // 取得結果0の場合は登録なしをセット
                    iStatue = STATE_NOT_REGISTERED;
                }
                else
                {
                    bResult = false;
                }

            }
            catch (SvnWorkingCopyPathNotFoundException)
            {
                // A working-copy path that SVN cannot find gives STATE_NOT_EXISTS with a false
                // result. Unlike the early existence check, this outcome does reach the cache.
                uiReturnCode = RESULTCODE_ERROR_SVN_WC_PATH_NOT_EXIST;

                // ファイルが存在しなくてエラーなので、「NotExists」をリターン
                iStatue = STATE_NOT_EXISTS;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // Failures reach this line as well as successes. When ReadCache later finds such an
            // entry, it is returned with true and the success code.
            m_getStatusCache.AddCache(strFilePath, iStatue);

            return bResult;
        }

#region シミュレータ用の処理
        /// <summary>指定のファイルが使用中か</summary>
        /// <param name="filePath">指定のファイルのパス</param>
        /// <returns>使用中であればtrue、それ以外はfalse</returns>
        public bool IsFileLockedByAnotherProcess(string filePath, out bool isVersioned)
        {
            isVersioned = false;
            bool result = false;
            try
            {
                // A missing file is reported as not locked and not versioned.
                if (!File.Exists(filePath))
                {
                    return false;
                }

                // The file is opened for reading while allowing others to read and write. Any
                // exception, including access denied, counts as locked; there is no separate code
                // for the reason.
                using (var stream = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
                {
                    result = false;
                }
            }
            catch
            {
                result = true;
            }

            if (result)
            {
                uint resultCode;
                // Versioning is checked only for a locked file. If no client can be created,
                // isVersioned stays false.
                if (null == client && !CreateSVNClient(out resultCode))
                {
                    isVersioned = false;
                    return result;
                }
                // The working-copy URL is queried on the server, so isVersioned is true only when
                // the repository reports that path with a revision above zero. A path outside a
                // working copy gives no URL and stays false.
                Uri uri = client.GetUriFromWorkingCopy(filePath);
                if (uri != null)
                {
                    SvnInfoEventArgs svnInfoEventArgs;
                    try
                    {
                        if (client.GetInfo(uri, out svnInfoEventArgs))
                        {
                            // An exception from GetInfo, for example when the path is not in the
                            // repository, leaves isVersioned false.
                            isVersioned = svnInfoEventArgs.Revision > 0;
                        }
                    }
                    catch
                    {
                        isVersioned = false;
                    }
                }
            }

            return result;
        }

        /// <summary>指定のファイルが使用中か</summary>
        /// <param name="filePath">指定のファイルのパス</param>
        /// <param name="isVersioned">バージョン管理中か</param>
        /// <param name="isNeedUpdate">サーバーでの最終更新と手元ファイルのリビジョンを比較したときに差分が存在するか</param>
        /// <returns>使用中であればtrue、それ以外はfalse</returns>
        public bool IsFileLockedByAnotherProcess(string filePath, out bool isVersioned, out bool isNeedUpdate)
        {
            isVersioned = false;
            isNeedUpdate = false;
            bool result = false;
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }

                // Only a mode is given, so FileStream's default read-write access and read-only
                // sharing apply. This is stricter than the first overload: a read-only file, or
                // one another handle holds without allowing writes, also counts as locked.
                using (var stream = new FileStream(filePath, FileMode.Open))
                {
                    result = false;
                }
            }
            catch
            {
                result = true;
            }

            if (result)
            {
                uint resultCode;
                if (null == client && !CreateSVNClient(out resultCode))
                {
                    isVersioned = false;
                    isNeedUpdate = false;
                    return result;
                }
                // -1 marks a revision that could not be read. Both lookups start there so that a
                // failure in either leaves its side unknown.
                long lastChangeRevisionOnServer = -1;
                long revision = -1;
                Uri uri = client.GetUriFromWorkingCopy(filePath);
                if (uri != null)
                {
                    SvnInfoEventArgs svnInfoEventArgs;
                    try
                    {
                        if (client.GetInfo(uri, out svnInfoEventArgs))
                        {
                            // LastChangeRevision taken from the URL is the last revision that
                            // changed the file on the server.
                            lastChangeRevisionOnServer = svnInfoEventArgs.LastChangeRevision;
                        }
                    }
                    catch
                    {
                        lastChangeRevisionOnServer = -1;
                    }

                    SvnPathTarget target = new SvnPathTarget(filePath);
                    try
                    {
                        if (client.GetInfo(target, out svnInfoEventArgs))
                        {
                            // Revision taken from the path target is the revision the working copy
                            // holds for the file.
                            revision = svnInfoEventArgs.Revision;
                        }
                    }
                    catch
                    {
                        revision = -1;
                    }
                }

                if (lastChangeRevisionOnServer > 0)
                {
                    isVersioned = true;
                }
                // Example: server last change 42 and local revision 40 set both isVersioned and
                // isNeedUpdate. If the local lookup failed (-1), any known server revision marks
                // the file as needing an update. If the server lookup failed, isNeedUpdate stays
                // false.
                if (lastChangeRevisionOnServer != -1 && lastChangeRevisionOnServer > revision)
                {
                    isNeedUpdate = true;
                }
            }

            return result;
        }

        /// <summary>ファイルが競合してるか調べる</summary>
        /// <param name="filePath">ファイルのフルパス</param>
        /// <param name="isConflict">競合している → true/それ以外 → false</param>
        /// <returns>true:成功/false:失敗</returns>
        public bool IsConflictFile(string filePath, out bool isConflict, out uint resultCode)
        {
            bool flag = false;
            resultCode = RESULTCODE_SUCCESS_OK;
            isConflict = false;

            // clean up用パスが存在する場合、clean upする
            flag = TryCleanUp(out resultCode);
            if (!flag)
            {
                return false;
            }

            try
            {
                if (null == client && !CreateSVNClient(out resultCode))
                {
                    return false;
                }

                // A missing file returns false while resultCode stays success, so a false result
                // here does not by itself mean an SVN error.
                if (!File.Exists(filePath))
                {
                    return false;
                }

                SvnInfoEventArgs svnInfoEventArgs = null;

                if (!client.GetInfo(filePath, out svnInfoEventArgs))
                {
                    return false;
                }

                // Conflicted comes from the file's working-copy info. A false return from GetInfo
                // returns false before this line with isConflict left false.
                isConflict = svnInfoEventArgs.Conflicted;

                return true;
            }
            catch
            {
                resultCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }
        }
#endregion

        /// <summary>リビジョンプロパティを取得</summary>
        public bool GetRevisionProperty(string strFilePath, long lRevision, string strPropertyName, out string strPropertyValue, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            strPropertyValue = string.Empty;
            // Revision properties belong to a revision, not to a node. The URL only locates the
            // repository, and lRevision chooses which revision's property is read.
            SvnRevision revision = new SvnRevision(lRevision);

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }
                Uri cmdLineUri = new Uri(Path.Combine(GetSVNRepository(), strFilePath));

                bResult = client.GetRevisionProperty(cmdLineUri, revision, strPropertyName, out strPropertyValue);

                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_GET_PROPERTY;
                }

            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;

        }

        /// <summary>SVNの情報を最新に更新</summary>
        public bool UpdateInfo(string strPath, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;

            // The update runs on the .svn folder joined to strPath, not on strPath itself. Unlike
            // the file-level updates, no TryCleanUp runs first and failures are not passed to
            // ChangeErrorCode.
            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // SVN情報を最新に更新する
                bResult = client.Update(Path.Combine(strPath, SVN_MANAGEMENT_FOLDER_NAME));

                // 管理情報（.svn）をUpdateに失敗の場合
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_UPDATE;
                }

            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>SVNの情報を最新に更新</summary>
        public bool UpdateFileData(List<string> strPathList, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // Sorting fixes the order in which targets are scanned and later updated.
                // Duplicate entries are not removed.
                string[] strPathArray = strPathList.ToArray();
                Array.Sort(strPathArray);
                strPathList = strPathArray.ToList();
                List<string> strAdditionalPathList = new List<string>();
                foreach (string file in strPathList)
                {
                    // A path outside any working copy aborts the whole batch with
                    // RESULTCODE_ERROR_SVN_NOT_WORKING_COPY before anything is updated.
                    string checkPath = client.GetWorkingCopyRoot(file);
                    if (null == checkPath)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_NOT_WORKING_COPY;
                        return false;
                    }

                    // Example: root 'C:\wc' splits into 2 segments and file 'C:\wc\A\B\f.txt' into
                    // 5. Dropping the last segment and skipping the first 2 leaves 'A','B', which
                    // gives the folders 'C:\wc\A' and 'C:\wc\A\B' between the root and the file.
                    string[] wcSplitPath = checkPath.Split(Path.DirectorySeparatorChar);
                    string[] fileSplitPath = file.Split(Path.DirectorySeparatorChar);

                    // 途中までチェックアウトされているフォルダをスキャン
                    foreach (string folder in fileSplitPath.Reverse().Skip(1).Reverse().Skip(wcSplitPath.Length))
                    {
                        checkPath = Path.Combine(checkPath, folder);
                        // The comparison ignores case and skips folders already queued or already
                        // among the targets, so each intermediate folder is updated once.
                        if (!strAdditionalPathList.Any(c => c.ToLower() == checkPath.ToLower()) &&
                            !strPathList.Any(c => c.ToLower() == checkPath.ToLower()))
                        {
                            strAdditionalPathList.Add(checkPath);
                        }
                    }
                }

                SvnUpdateArgs updateArgs = new SvnUpdateArgs();
                // Obstructions are allowed, so unversioned local items sitting where incoming
                // items belong do not make the update fail.
                updateArgs.AllowObstructions = true;

                if (strAdditionalPathList.Any())
                {
                    // チェックアウトが途中で滞っているフォルダ
                    updateArgs.Depth = SvnDepth.Empty;
                    // Intermediate folders are updated at empty depth first, so every target's
                    // parent exists in the working copy before the targets are requested. Only
                    // each folder itself is fetched, none of its other children.
                    bResult = client.Update(strAdditionalPathList, updateArgs);
                }

                // ファイル
                updateArgs.KeepDepth = true;
                // The targets are then updated at infinite depth with KeepDepth set. The result of
                // this call replaces the result of the intermediate-folder update.
                updateArgs.Depth = SvnDepth.Infinity;
                bResult = client.Update(strPathList, updateArgs);
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                // After an SvnException with a root cause, the targets go to SetCleanUpPath, which
                // records only folders whose probe reports that clean-up is required.
                ChangeErrorCode(strMessage, svnException, strPathList, ref uiReturnCode);
                SetCleanUpPath(strPathList);
            }

            return bResult;
        }

        /// <summary>SVNの情報を Folder Format で最新に更新</summary>
        public bool UpdateFodlerFormatFileData(List<string> strPathList, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // Same sorting and intermediate-folder scan as UpdateFileData, including the abort
                // for a path outside any working copy.
                string[] strPathArray = strPathList.ToArray();
                Array.Sort(strPathArray);
                strPathList = strPathArray.ToList();
                List<string> strAdditionalPathList = new List<string>();
                foreach (string file in strPathList)
                {
                    string checkPath = client.GetWorkingCopyRoot(file);
                    if (null == checkPath)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_NOT_WORKING_COPY;
                        return false;
                    }

                    string[] wcSplitPath = checkPath.Split(Path.DirectorySeparatorChar);
                    string[] fileSplitPath = file.Split(Path.DirectorySeparatorChar);

                    // 途中までチェックアウトされているフォルダをスキャン
                    foreach (string folder in fileSplitPath.Reverse().Skip(1).Reverse().Skip(wcSplitPath.Length))
                    {
                        checkPath = Path.Combine(checkPath, folder);
                        if (!strAdditionalPathList.Any(c => c.ToLower() == checkPath.ToLower()) &&
                            !strPathList.Any(c => c.ToLower() == checkPath.ToLower()))
                        {
                            strAdditionalPathList.Add(checkPath);
                        }
                    }
                }

                SvnUpdateArgs updateArgs = new SvnUpdateArgs();
                // Unlike UpdateFileData, obstructions are not allowed, so an unversioned local
                // item in the way makes the update fail instead of being taken over.
                updateArgs.AllowObstructions = false;

                if (strAdditionalPathList.Any())
                {
                    // チェックアウトが途中で滞っているフォルダ
                    updateArgs.Depth = SvnDepth.Empty;
                    bResult = client.Update(strAdditionalPathList, updateArgs);
                }

                // ファイル
                updateArgs.KeepDepth = true;
                updateArgs.Depth = SvnDepth.Infinity;
                // AddsAsModifications follows svn's meaning: an incoming addition over a locally
                // added item of the same kind is treated as a modification rather than a tree
                // conflict.
                updateArgs.AddsAsModifications = true;
                bResult = client.Update(strPathList, updateArgs);
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                ChangeErrorCode(strMessage, svnException, strPathList, ref uiReturnCode);
                SetCleanUpPath(strPathList);
            }

            return bResult;
        }

        /// <summary>対象ファイルをAdd</summary>
        public bool AddFile(string strPath, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // A path that does not exist on disk is skipped and reported as success with
                // nothing added.
                if (File.Exists(strPath) || Directory.Exists(strPath))
                {
                    Collection<SvnStatusEventArgs> svnStatusEventArgsCol = null;
                    client.GetStatus(strPath, out svnStatusEventArgsCol);
                    // The status entry for the path itself is chosen by a full-path match that
                    // ignores case, because a folder's status can also list entries below it.
                    var status = svnStatusEventArgsCol.FirstOrDefault(c => c.FullPath.ToLower() == strPath.ToLower());
                    if (svnStatusEventArgsCol != null && svnStatusEventArgsCol.Any() && status != null)
                    {
                        // Only unversioned or ignored items are added. An item already under
                        // version control falls through with bResult still true, so adding it
                        // again is a successful no-op.
                        if (status.LocalNodeStatus == SvnStatus.NotVersioned || status.LocalContentStatus == SvnStatus.Ignored)
                        {
                            // SvnDepth.Unknown leaves the depth of the add to SharpSvn's default.
                            bResult = client.Add(strPath, SvnDepth.Unknown);
                        }
                    }

                }

                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_FILE_OPERATION;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                // パス用リストの作成
                List<string> lstPath = new List<string>() { strPath };
                ChangeErrorCode(strMessage, svnException, lstPath, ref uiReturnCode);
                SetCleanUpPath(lstPath);
            }

            return bResult;
        }

        /// <summary>対象ファイルまたはフォルダを削除</summary>
        public bool DeleteFile(string filePath, out uint resultCode)
        {
            // The two-argument form also removes the local copy, because keepLocal is false.
            return DeleteFile(filePath, false, out resultCode);
        }

        /// <summary>対象ファイルまたはフォルダを削除</summary>
        public bool DeleteFile(string strPath, bool keepLocal, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // 削除オプションの設定
                var args = new SvnDeleteArgs();
                // Force allows deleting items that have local changes. With KeepLocal, the item is
                // only scheduled for deletion and stays on disk.
                args.Force = true;
                args.KeepLocal = keepLocal;
                bResult = client.Delete(strPath, args);

                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_FILE_OPERATION;
                }
            }
            catch (SvnWorkingCopyException)
            {
                // 作業コピーのエラー時は待機後にclean upする
                System.Threading.Thread.Sleep(1200);
                // A working-copy error is caught before the general SvnException catch. After a
                // 1200 ms pause, clean-up runs on the same path. The delete is reported as failed
                // even when clean-up succeeds (RESULTCODE_ERROR_SVN_FILE_OPERATION), and a failed
                // clean-up gives a system error. These failures skip ChangeErrorCode and
                // SetCleanUpPath.
                try
                {
                    bResult = client.CleanUp(strPath);
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                    }
                    else
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_FILE_OPERATION;
                        bResult = false;
                    }
                }
                catch
                {
                    uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                    bResult = false;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                List<string> strItemPath = new List<string>();
                strItemPath.Add(strPath);
                ChangeErrorCode(strMessage, svnException, strItemPath, ref uiReturnCode);
                SetCleanUpPath(strItemPath);
            }

            return bResult;
        }

        /// <summary>対象ファイルをCopyし退避フォルダへ保存</summary>
        public bool CopyFile(string strPathFrom, string strPathListTo, bool bOverWrite, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    // 新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // Only the source is escaped, because it becomes part of a repository URL. The
                // destination is a local working-copy path and is used as given.
                string path = ConvertURLEscape(strPathFrom);

                Collection<SvnStatusEventArgs> stateArgsCollection = null;
                // Destination preparation for an existing file. An unversioned file is deleted
                // from disk so the copy can take its place. A locally modified versioned file is
                // kept, and the method returns true without copying. When status returns no
                // entries, the file is deleted through SVN only if bOverWrite is set; otherwise
                // the method returns true.
                if (File.Exists(strPathListTo))
                {
                    // A failed status query returns false with the success code still set.
                    if (!client.GetStatus(strPathListTo, out stateArgsCollection))
                    {
                        return false;
                    }
                    if (stateArgsCollection.Any())
                    {
                        if (stateArgsCollection.First().LocalContentStatus == SvnStatus.NotVersioned)
                        {
                            File.Delete(strPathListTo);
                        }
                        if (stateArgsCollection.First().LocalContentStatus == SvnStatus.Modified)
                        {
                            return true;
                        }
                    }
                    else if (bOverWrite)
                    {
                        bResult = client.Delete(strPathListTo);
                    }
                    else
                    {
                        return true;
                    }
                }
                // An unversioned folder at the destination is deleted from disk recursively,
                // contents included.
                if (Directory.Exists(strPathListTo))
                {
                    if (client.GetStatus(strPathListTo, out stateArgsCollection))
                    {
                        if (stateArgsCollection.Any() && stateArgsCollection.First().LocalContentStatus == SvnStatus.NotVersioned)
                        {
                            Directory.Delete(strPathListTo, true);
                        }
                    }
                }
                // Anything still at the destination is versioned or gave no status. With
                // bOverWrite it is scheduled for deletion; otherwise the copy is skipped and true
                // is returned, leaving the existing item as it was.
                if (File.Exists(strPathListTo) || Directory.Exists(strPathListTo))
                {
                    client.GetStatus(strPathListTo, out stateArgsCollection);
                    if (!stateArgsCollection.Any() || (stateArgsCollection.Any() && stateArgsCollection.First().LocalContentStatus != SvnStatus.NotVersioned))
                    {
                        if (bOverWrite)
                        {
                            bResult = client.Delete(strPathListTo);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }

                // コピー元URIの作成
                SvnUriTarget target = new SvnUriTarget(Path.Combine(GetSVNRepository(), path));

                SvnCopyArgs args = new SvnCopyArgs();
                // AlwaysCopyAsChild false makes strPathListTo the new item's own path rather than
                // a folder to copy into. CreateParents adds missing parent folders as versioned
                // folders.
                args.AlwaysCopyAsChild = false;
                args.CreateParents = true;

                // The source is a repository URL and the destination a working-copy path. The copy
                // is therefore scheduled locally with its history and reaches the server only
                // through a later commit.
                bResult = client.Copy(target, strPathListTo, args);

                // SVNのCopyから戻ってきた値がfalseの場合
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_FILE_OPERATION;
                }

            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                List<string> strItemPath = new List<string>();
                strItemPath.Add(strPathListTo);
                strItemPath.Add(ConvertURLEscape(strPathFrom));
                ChangeErrorCode(strMessage, svnException, strItemPath, ref uiReturnCode);
                SetCleanUpPath(strItemPath);
            }

            return bResult;
        }

        /// <summary>対象ファイルをMoveし退避フォルダへ保存</summary>
        public bool MoveFile(string strPathFrom, string strPathListTo, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    // 新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                SvnMoveArgs args = new SvnMoveArgs();
                // Both arguments are working-copy paths. The move is scheduled locally and needs a
                // commit to reach the repository; RemoteMove is the server-side counterpart.
                bResult = client.Move(strPathFrom, strPathListTo, args);

                // SVNのMoveから戻ってきた値がfalseの場合
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_FILE_OPERATION;
                }

            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            // Move
            if (!bResult && string.Empty != strMessage)
            {
                List<string> strItemPath = new List<string>();
                strItemPath.Add(strPathFrom);
                strItemPath.Add(strPathListTo);
                ChangeErrorCode(strMessage, svnException, strItemPath, ref uiReturnCode);
                SetCleanUpPath(strItemPath);
            }

            return bResult;
        }

        /// <summary>ファイルをアンロック</summary>
        public bool UnlockFiles(List<string> strPathList, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            // Unlike most operations here, unlocking skips TryCleanUp, so it still runs while
            // clean-up folders are recorded. Its failures are not passed to ChangeErrorCode.
            bool bResult = true;

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // アンロック
                bResult = client.Unlock(strPathList);

                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_UNLOCK;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>WCからリポジトリへコミット</summary>
        public bool CommitFile(List<string> strPathList, string strComment, out long lCommittedRevision, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            SvnCommitArgs commitArgs = new SvnCommitArgs();
            commitArgs.LogMessage = strComment;
            // lCommittedRevision starts at NO_REVISION (-1). The lookup after the commit relies on
            // that value to know the revision is still missing.
            lCommittedRevision = NO_REVISION;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            SvnCommitResult scr;
            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                commitArgs.LogMessage = strComment;

                // 変更内容をコミットする
                bResult = client.Commit(strPathList, commitArgs, out scr);
                // scr is read only when it is not null. When no result object comes back, the
                // revision is looked up after the commit instead.
                if (scr != null)
                {
                    lCommittedRevision = scr.Revision;
                }

                // Commit失敗の場合
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_FILE_OPERATION;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }

                // An out-of-date working copy gets RESULTCODE_ERROR_COMMIT_NOT_UP_TO_DATE. Every
                // other SVN failure gets RESULTCODE_ERROR_SVN_COMMAND.
                if (ex.SvnErrorCode == SvnErrorCode.SVN_ERR_WC_NOT_UP_TO_DATE) 
                {
                    // 作業コピーが最新ではない
                    uiReturnCode = RESULTCODE_ERROR_COMMIT_NOT_UP_TO_DATE;
                }
                else
                {
                    // 上記以外はコミット失敗エラーコード
                    uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                }                
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // SVNでのコミットに失敗した場合は、コンソールアプリケーションに切り替え
            if (!bResult && strMessage != string.Empty)
            {
                // When a root-cause message exists, the commit is retried through PureSVN with the
                // same paths and comment. On success the SharpSvn failure is discarded: strMessage
                // is cleared, so ChangeErrorCode and SetCleanUpPath are skipped below. Without a
                // root cause there is no retry.
                using (var pureSvn = new PureSVN())
                {
                    uint uiPureSvnResultCode = RESULTCODE_SUCCESS_OK;

                    // コンソールアプリケーションでのコミット
                    // 成功の場合、処理結果をtrueとし結果コード、エラーメッセージはクリア
                    if(true == pureSvn.Commit(strPathList, strComment, out uiPureSvnResultCode))
                    {
                        uiReturnCode = RESULTCODE_SUCCESS_OK;
                        bResult = true;
                        strMessage = string.Empty;
                    }
                }
            }

            // コミットしたリビジョンを取得
            if (bResult && (lCommittedRevision < 0L))
            {
                // After a successful commit whose revision is still unknown (the PureSVN retry, or
                // no commit result), the repository root's last changed revision is used. That is
                // the newest revision of the whole repository, which can include a commit made by
                // someone else afterwards.
                try
                {
                    if (null == client)
                    {
                        uint tmp;
                        // A failed client creation here is ignored. The GetInfo that follows then
                        // fails into the catch, and the revision stays NO_REVISION while the
                        // commit is still reported as successful.
                        CreateSVNClient(out tmp);
                    }

                    SvnInfoEventArgs svnInfoEventArgs;
                    if (client.GetInfo(new Uri(ConvertURLEscape(GetSVNRepository())), out svnInfoEventArgs))
                    {
                        lCommittedRevision = svnInfoEventArgs.LastChangeRevision;
                    }
                }
                catch
                {
                    lCommittedRevision = NO_REVISION;
                }
            }
            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                ChangeErrorCode(strMessage, svnException, strPathList, ref uiReturnCode);
                SetCleanUpPath(strPathList);
            }

            return bResult;
        }

        /// <summary>指定されたパスをローカルリポジトリの最新に更新</summary>
        /// <param name="strWorkAreaPath">作業エリアのパス</param>
        /// <param name="strPathList">更新対象のパス(相対パス)</param>
        /// <param name="uiReturnCode">リザルトコード</param>
        /// <returns>成功=true/失敗=false</returns>
        public bool UpdateLocal(string strWorkAreaPath, List<string> strPathList, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strFilePath = string.Empty;
            List<string> strFilePathList = new List<string>();
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // Each relative entry is joined to the work area, for example 'C:\wa' and
                // 'A\f.txt' give 'C:\wa\A\f.txt'. Path.Combine returns an entry that is already
                // rooted unchanged.
                for (int iData = 0; iData < strPathList.Count; ++iData)
                {
                    // 絶対パスの作成
                    strFilePath = Path.Combine(strWorkAreaPath, strPathList[iData]);
                    strFilePathList.Add(strFilePath);
                }

                if (0 < strFilePathList.Count)
                {
                    //同期のためのパス配列を引数としてUpdateメソッドを呼び出し
                    bResult = client.Update(strFilePathList);

                    // Update失敗の場合
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_UPDATE_OBJECT;
                    }
                }
                else
                {
                    // An empty list is a failure with RESULTCODE_ERROR_SVN_UPDATE_NO_TARGET rather
                    // than a successful no-op.
                    uiReturnCode = RESULTCODE_ERROR_SVN_UPDATE_NO_TARGET;
                    bResult = false;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                // ChangeErrorCode and SetCleanUpPath receive the relative paths given by the
                // caller, not the joined absolute ones.
                ChangeErrorCode(strMessage, svnException, strPathList, ref uiReturnCode);
                SetCleanUpPath(strPathList);
            }

            return bResult;
        }

        /// <summary>対象リポジトリファイルのリビジョン取得</summary>
        public bool GetRepoFileRevision(string strFilePath, out long lRevision, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            lRevision = 0;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // キャッシュの取得
            long cacheValue = NO_REVISION;
            // A cache hit returns at once. Only successful lookups are added to the cache below,
            // so failures are always retried.
            if (m_getRepoFileRevisionCache.ReadCache(strFilePath, out cacheValue))
            {
                lRevision = cacheValue;
                return true;
            }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // 検索対象ファイルのリポジトリ上の絶対パスを作成
                string strTempPath = ConvertURLEscape(strFilePath);
                // One log entry from the file's repository URL gives the newest revision that
                // changed it. A file last committed in r57 yields 57 even if the repository has
                // moved on to r90. An empty log leaves lRevision at 0.
                Uri cmdLineUri = new Uri(Path.Combine(GetSVNRepository(), strTempPath));

                SvnLogArgs slog = new SvnLogArgs();
                slog.Limit = 1;

                // コミットログコレクションの生成
                Collection<SvnLogEventArgs> logList;

                // コミットログコレクション取得
                bResult = client.GetLog(cmdLineUri, slog, out logList);

                // コミットログから最新リビジョン取得
                if (bResult && 0 < logList.Count)
                {
                    lRevision = logList.First().Revision;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // Log
            if (!bResult && string.Empty != strMessage)
            {
                List<string> resultStringList = new List<string>();
                resultStringList.Add(strFilePath);
                ChangeErrorCode(strMessage, svnException, resultStringList, ref uiReturnCode);

            }

            if (bResult)
            {
                m_getRepoFileRevisionCache.AddCache(strFilePath, lRevision);
            }

            return bResult;
        }

        /// <summary>対象作業エリアファイルのリビジョン取得</summary>
        public bool GetWorkAreaFileRevision(string strWorkAreaPath, string strFilePath, out long lRevision, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            lRevision = 0;
            bool bResult = true;

            // The cache is keyed by strFilePath alone, without strWorkAreaPath, so the same
            // relative path in two work areas shares one entry.
            long cachedValue = 0;
            // Cacheの取得
            if (m_getWorkAreaFileRevisionCache.ReadCache(strFilePath, out cachedValue))
            {
                lRevision = cachedValue;
                return true;
            }

            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // 検索対象ファイルのワーキングコピー上の絶対パスを作成
                SvnPathTarget target = new SvnPathTarget(Path.Combine(strWorkAreaPath, strFilePath));

                SvnInfoEventArgs info;
                bResult = client.GetInfo(target, out info);
                if (bResult)
                {
                    // info.Revision is the revision the working copy holds for the item, not its
                    // last-changed revision.
                    lRevision = info.Revision;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // Log
            if (!bResult && string.Empty != strMessage)
            {
                List<string> resultStringList = new List<string>();
                resultStringList.Add(strFilePath);
                ChangeErrorCode(strMessage, svnException, resultStringList, ref uiReturnCode);

            }

            // Failures reach this line with lRevision 0 and are cached like real values. Only the
            // early returns for clean-up or client failure skip the cache.
            m_getWorkAreaFileRevisionCache.AddCache(strFilePath, lRevision);

            return bResult;
        }

        /// <summary>SVNファイルのコンフリクト解消</summary>
        public bool Resolve(List<string> strFilePath, int iType, out uint uiReturnCode, List<string> folderFormatPathList = null)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            // SVNに渡す解消種別
            SvnAccept enDoType = SvnAccept.Postpone;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // Only CONFLICT_TYPE_THEIRS_FULL (1) takes the repository version. Every other
                // iType, unexpected values included, keeps the local version with MineFull.
                if (iType == CONFLICT_TYPE_THEIRS_FULL)
                {
                    enDoType = SvnAccept.TheirsFull;
                }
                else
                {
                    enDoType = SvnAccept.MineFull;
                }

                foreach (string strFile in strFilePath)
                {
                    // ファイルのコンフリクト解消
                    bResult = client.Resolve(strFile, enDoType);

                    // The first failed resolve stops the loop over the remaining files.
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_RESOLVE;
                        break;
                    }
                }

                // フォルダフォーマット配下のコンフリクト解消
                if (folderFormatPathList != null && 0 < folderFormatPathList.Count)
                {
                    foreach (var path in folderFormatPathList)
                    {
                        // Folder-format paths are resolved as Merged over their whole subtree.
                        // This marks their conflicts resolved and keeps the files as they are on
                        // disk.
                        bResult = client.Resolve(path, SvnAccept.Merged, new SvnResolveArgs() { Depth = SvnDepth.Infinity });
                        if (!bResult)
                        {
                            uiReturnCode = RESULTCODE_ERROR_SVN_RESOLVE;
                            break;
                        }
                    }
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                ChangeErrorCode(strMessage, svnException, strFilePath, ref uiReturnCode);
                SetCleanUpPath(strFilePath);
            }

            return bResult;
        }

        /// <summary>ローカルファイルを修正前の状態に戻す</summary>
        public bool Revert(List<string> strFilePathList, bool withChildren, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // withChildren reverts everything below each path at infinite depth. Otherwise
                // Revert runs with SharpSvn's default arguments.
                if (withChildren)
                {
                    SvnRevertArgs svnRevertArgs = new SvnRevertArgs();
                    svnRevertArgs.Depth = SvnDepth.Infinity;

                    bResult = client.Revert(strFilePathList, svnRevertArgs);
                }
                else
                {
                    bResult = client.Revert(strFilePathList);
                }
                
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_REVERT;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && string.Empty != strMessage)
            {
                ChangeErrorCode(strMessage, svnException, strFilePathList, ref uiReturnCode);
                SetCleanUpPath(strFilePathList);
            }

            return bResult;
        }

        /// <summary>未完了の操作を解消</summary>
        public bool CleanUp(string strPath, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            SvnErrorCode seConflict = SvnErrorCode.None;

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    // A failed client creation returns false with the system code set by
                    // CreateSVNClient.
                    return bResult;
                }

                // 作業コピーの状態を確認するため、プロパティを取得する
                Collection<SvnInheritedPropertyListEventArgs> svnInheritedPropertyListEventArgsCol;
                // Reading inherited properties serves as a probe. On a healthy working copy it
                // succeeds. On a working copy that needs clean-up, or on a folder that is not a
                // working copy, it throws an SvnException whose code is kept in seConflict.
                bResult = client.GetInheritedPropertyList(strPath, out svnInheritedPropertyListEventArgsCol);
            }
            catch (SvnException ex)
            {
                seConflict = ex.SvnErrorCode;
            }
            catch
            {
            }

            // clean upが必要な場合のみ実行する
            if (SvnErrorCode.SVN_ERR_WC_CLEANUP_REQUIRED != seConflict)
            {
                // Only SVN_ERR_WC_CLEANUP_REQUIRED goes on to the actual clean-up. A folder that
                // is not a working copy returns false with the warning code, which CheckOut turns
                // into success. Every other outcome returns true without cleaning, including other
                // SVN errors and swallowed non-SVN exceptions.
                if (SvnErrorCode.SVN_ERR_WC_NOT_WORKING_COPY == seConflict)
                {
                    uiReturnCode = RESULTCODE_WARNING_SVN_NOT_WORKING_COPY;
                    return false;
                }
                return true;
            }

            // 未完了の操作を完了
            try
            {
                // Clean upを行う
                bResult = client.CleanUp(strPath);

                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_CLEANUP;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SVN_CLEANUP;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>指定したフォルダをClean upする</summary>
        public bool CleanUpSVN(string cleanUpFolder, out uint returnCode)
        {
            // Clean-up runs through PureSVN instead of the SharpSvn client and does not touch
            // m_CleanUpPathList. returnCode is whatever PureSVN.CleanUp sets.
            using (var pureSvn = new PureSVN())
            {
                if (!pureSvn.CleanUp(cleanUpFolder, out returnCode))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>対象オブジェクトのログとデータ取得</summary>
        public bool GetObjectLogs(string sObjectFilePath, ObjectDetail objDetail, long lUpperLimitRevisionWhenDelete, long lLowerLimitRevision, out List<ObjectLogInfo> lstObjectLogs, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            lstObjectLogs = new List<ObjectLogInfo>();

            try
            {
                if (string.IsNullOrWhiteSpace(sObjectFilePath))
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                    return false;
                }

                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                Uri cmdLocalUri = null;
                SvnLogArgs slog = new SvnLogArgs();
                Collection<SvnLogEventArgs> logList = null;

                // Log収集
                string sObjectPath = sObjectFilePath.Replace("\\", "/");

                // The lower bound is at least r1, so a lower limit of 0 or less starts the log at
                // r1.
                long lLogStart = Math.Max(1L, lLowerLimitRevision);
                if (0L < lUpperLimitRevisionWhenDelete)
                {
                    // With a deletion upper limit, the log covers exactly lLogStart up to that
                    // limit. Otherwise only the end is set, and the log runs from SharpSvn's
                    // default start down to lLogStart.
                    slog.Range = new SvnRevisionRange(lLogStart, lUpperLimitRevisionWhenDelete);
                }
                else
                {
                    slog.End = new SvnRevision(lLogStart);
                }

                try
                {
                    cmdLocalUri = new Uri(ConvertURLEscape(GetSVNRepository()));
                    // The log is taken from the repository root rather than the object itself, so
                    // ExtractObjectLogs can also see changes to ancestor folders, copy sources and
                    // paths the object had before a move.
                    client.GetLog(cmdLocalUri, slog, out logList);
                }
                catch (SvnException ex)
                {
                    // A refused connection is recognized by SubversionErrorCode and reported as a
                    // network error. Every other failure fetching the log is a system error.
                    if (ex.SubversionErrorCode == ERROR_CONNECTION_REFUSED)
                    {
                        // サーバへの接続が拒否された
                        uiReturnCode = RESULTCODE_ERROR_NETWORK;
                        return false;
                    }
                    // リポジトリ取得エラー
                    uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                    return false;
                }
                catch
                {
                    // リポジトリ取得エラー
                    uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                    return false;
                }
                // A missing or empty log is reported as RESULTCODE_ERROR_SVN_LOG, because the
                // extraction would have nothing to work on.
                if (logList == null || logList.Count < 1)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                    return false;
                }
                ExtractObjectLogs(logList, sObjectPath, objDetail, lUpperLimitRevisionWhenDelete, ref lstObjectLogs);
                // Recursive extraction appends entries in no particular revision order, so the
                // list is sorted newest first before rename entries get their paths rewritten.
                lstObjectLogs = lstObjectLogs.OrderByDescending(x => x.Revision).ToList();

                CreatePathOnRenamedLog(lstObjectLogs);
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            return true;
        }

        /// <summary>作業エリアのリビジョン以降に対象が削除されているか判定する</summary>
        /// <param name="strWorkArea">作業エリアのパス</param>
        /// <param name="strTargetRelativePath">対象の相対パス</param>
        /// <param name="uiReturnCode">リザルトコード</param>
        /// <returns>削除されている=true/それ以外=false</returns>
        public bool FolderDeletedLatestVersion(string strWorkArea, string strTargetRelativePath, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            Collection<SvnLogEventArgs> logList = new Collection<SvnLogEventArgs>();
            // The search starts at the target's parent folder, for example 'A\B\c' starts at
            // 'A\B'.
            string strSearchPath = Path.GetDirectoryName(strTargetRelativePath);

            // 作業エリアのリビジョンを取得
            long lWorkAreaRevision;
            // The work area revision comes from GetWorkAreaFileRevision, so a cached value is
            // reused and a failure there ends this method with its code.
            bResult = GetWorkAreaFileRevision(strWorkArea, strTargetRelativePath, out lWorkAreaRevision, out uiReturnCode);
            if (!bResult)
            {
                return bResult;
            }
            // A negative revision returns false, keeping the success code set by the revision
            // lookup.
            if (0L > lWorkAreaRevision)
            {
                return false;
            }

            // リポジトリに存在する親フォルダまで遡る
            bool bExists;
            // This walks up until an ancestor exists in the repository at HEAD. The loop relies on
            // the relative path eventually becoming equal to strWorkArea. A relative path that
            // never becomes equal stops once it is empty, which is the repository root.
            do
            {
                ExistsFile(strSearchPath, out bExists, out uiReturnCode, null);
                if (bExists || string.IsNullOrEmpty(strSearchPath))
                {
                    break;
                }
                strSearchPath = Path.GetDirectoryName(strSearchPath);
            } while (strWorkArea != strSearchPath);

            // 作業エリアのリビジョン以降のログを取得
            bResult = GetLog(strSearchPath, lWorkAreaRevision, out logList, out uiReturnCode);
            if (!bResult)
            {
                return bResult;
            }

            // Log entries at the work area revision itself are skipped. The first changed path, in
            // log order, that is the target or a folder containing it decides the answer: true
            // only if that change is a deletion made after the work area revision.
            foreach (SvnLogEventArgs log in logList)
            {
                if (lWorkAreaRevision == log.Revision)
                {
                    continue;
                }

                foreach (SvnChangeItem item in log.ChangedPaths)
                {
                    // A log path such as '/A/B' becomes 'A\B' so it can be compared with the
                    // relative Windows path. For a folder change, the appended backslash lets
                    // 'A\B' match the target 'A\B\c' but not 'A\BC'.
                    string strItemPath = item.Path.TrimStart('/').Replace("/", "\\");
                    if (strTargetRelativePath == strItemPath ||
                        (item.NodeKind == SvnNodeKind.Directory && strTargetRelativePath.StartsWith(strItemPath + '\\')))
                    {
                        // 作業エリアより後のリビジョンで削除されているか
                        return SvnChangeAction.Delete == item.Action && lWorkAreaRevision < log.Revision;
                    }
                }
            }

            return false;
        }

        /// <summary>指定リビジョンから最新までのログを取得する</summary>
        public bool GetLog(string strTargetPath, long lStartRevision, out Collection<SvnLogEventArgs> result, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            result = new Collection<SvnLogEventArgs>();

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // The target path is escaped before it is joined to the repository URL, so '%',
                // '#' and '$' in folder names survive as URL characters.
                Uri cmdLineUri = new Uri(Path.Combine(GetSVNRepository(), ConvertURLEscape(strTargetPath)));
                SvnLogArgs slog = new SvnLogArgs();
                // Only End is set, so the log runs from SharpSvn's default start down to
                // lStartRevision inclusive, with no entry limit.
                slog.End = new SvnRevision(lStartRevision);

                bResult = client.GetLog(cmdLineUri, slog, out result);
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>名前変更ログにパス情報を作成する</summary>
        /// <param name="updateTarget">更新対象となる変更ログ</param>
        private static void CreatePathOnRenamedLog(IEnumerable<ObjectLogInfo> updateTarget)
        {
            try
            {
                // Only folder-rename entries that carry a path are candidates for rewriting.
                var renamedLog = updateTarget.Where(item => item.IsFolderRenamedLog).Where(item => !string.IsNullOrWhiteSpace(item.Path));
                // For each rename entry, the newest earlier entry that is neither a rename nor a
                // deletion supplies the pre-rename path. The first segment of the rename entry's
                // own path is the folder name at the rename revision. Example: rename entry
                // '/New/x' and earlier entry '/Old/Old##/f' give '/New/New##/f'.
                var pathQuery = renamedLog.Select(item => new { item, before = GetLogBeforeRename(item.Revision, updateTarget) })
                                       .Where(a => null != a.before)
                                       .Select(a => new { renamed = a, folderName = a.item.Path.TrimStart('/').Split('/').First() })
                                       .Select(a => new { withFolder = a, createPath = CreatePathAtRenamedRevision(a.renamed.before.Path, a.folderName) })
                                       .Where(a => !string.IsNullOrWhiteSpace(a.createPath))
                                       .Select(a => new { Data = a.withFolder.renamed.item, RenamedPath = a.createPath });
                // The query is evaluated lazily inside this loop. This works because only rename
                // entries are rewritten, while GetLogBeforeRename never returns a rename entry, so
                // the paths it reads do not change during enumeration. Any exception skips the
                // remaining rewrites.
                foreach (var elem in pathQuery)
                {
                    elem.Data.Path = elem.RenamedPath;
                }
            }
            catch
            {
                //処理をスキップ
            }
        }

        /// <summary>名前変更ログのトリガとなった名前変更直前のログを取得する</summary>
        /// <param name="renameRevision">名前変更が行われたリビジョン</param>
        /// <param name="targetSource">検索対象のログ</param>
        /// <returns>名前変更直前にログ情報があれば全ログ情報、なければnull</returns>
        private static ObjectLogInfo GetLogBeforeRename(long renameRevision, IEnumerable<ObjectLogInfo> targetSource)
        {
            // Returns null when no earlier entry qualifies, and the caller then drops that rename
            // entry from the rewrite.
            return targetSource.OrderByDescending(x => x.Revision)
                               .FirstOrDefault(log => log.Revision < renameRevision && !log.IsFolderRenamedLog && log.Action != SVN_MANAGEMENT_ACTION_DELETE);
        }

        /// <summary>名前変更直前のパスから、指定のリビジョンに即したパスを作成する</summary>
        /// <param name="pathBeforeRename">名前変更直前のパス</param>
        /// <param name="folderNameAtRevision">定義対象リビジョンでのフォルダ名称</param>
        /// <returns>名前変更直前のパスと指定のフォルダ名称から作成したパス</returns>
        private static string CreatePathAtRenamedRevision(string pathBeforeRename, string folderNameAtRevision)
        {
            string[] paramList = { pathBeforeRename, folderNameAtRevision };
            // An empty or whitespace argument gives an empty string, which the caller treats as
            // nothing to rewrite.
            if (paramList.Any(s => string.IsNullOrWhiteSpace(s)))
            {
                return string.Empty;
            }
            try
            {
                string separator = SVN_PATH_SEPARATOR.ToString();
                string root = (pathBeforeRename.StartsWith(separator)) ? separator : string.Empty;

                string relative = pathBeforeRename.TrimStart(SVN_PATH_SEPARATOR);
                string[] splits = relative.Split(SVN_PATH_SEPARATOR);
                // The second segment counts as the paired '##' folder when it equals the first
                // segment plus '##', ignoring case. Such a pair is renamed together.
                bool isMisc = 2 <= splits.Length && StringUtility.EqualsOrdinalIgnoreCase(splits[1] , splits[0]+"##");

                splits[0] = folderNameAtRevision;

                if(isMisc)
                {
                    splits[1] = folderNameAtRevision + "##"; 
                }

                // Example: '/Old/Old##/f.x' with folder name 'New' keeps the leading '/' and
                // returns '/New/New##/f.x'. Without a '##' pair only the first segment changes, so
                // 'Old/sub/f.x' becomes 'New/sub/f.x'.
                return root + string.Join(separator, splits);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>フォルダ名の履歴情報から指定オブジェクトの更新履歴を抽出する</summary>
        private void ExtractObjectLogs(Collection<SvnLogEventArgs> cllSvnLogs, string sFilePath, ObjectDetail objDetail, long lUpperLimitRevision, ref List<ObjectLogInfo> lstObjectLogs)
        {
            // Called again with a different path and upper limit for each copy, replacement,
            // folder move or earlier lifetime of the object. Every call appends to the same
            // lstObjectLogs, and the checks on revision keep each revision once.
            if (cllSvnLogs == null || cllSvnLogs.Count < 1)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(sFilePath))
            {
                return;
            }

            // 指定リビジョンにより調査対象のフォルダログ絞込
            long lUpperRevision = lUpperLimitRevision;
            long lAddedRevision = -1L;
            // 遡求確認中か
            bool bIsTracking = true;
            SvnChangeItem targetSvnChangeItem = null;

            // With no upper limit (zero or less), the limit becomes the newest revision that
            // touched the path; for 'Folder Format' objects a change anywhere below the folder
            // also counts. If nothing touched it, lUpperRevision keeps the caller's value.
            if (lUpperRevision <= 0L)
            {
                // 上限リビジョンの指定がない場合は、調査対象Objectファイルのログがある最新リビジョンを上限とする
                IEnumerable<SvnLogEventArgs> cllExcludeOverLog;
                // Projectフォルダ移行後はObjecttypeで判断してObjectファイルの存在を調べる
                if ("Folder Format" == objDetail.ObjectType)
                {
                    cllExcludeOverLog = cllSvnLogs.Where(log => null != log.ChangedPaths && log.ChangedPaths.Any(x => x.Path.Contains(sFilePath + "/") // Path配下のFolderが対象
                                                                                                                     || 0 == string.Compare(x.Path, sFilePath, true)));//（Path含む）
                }
                else
                {
                    cllExcludeOverLog = cllSvnLogs.Where(log => null != log.ChangedPaths && log.ChangedPaths.Any(x => string.Compare(x.Path, sFilePath, true) == 0));
                }
                if (cllExcludeOverLog.Any())
                {
                    lUpperRevision = cllExcludeOverLog.Max(x => x.Revision);
                }
            }

            // 指定オブジェクトの追加リビジョンまで遡る（追加リビジョンまでは調査しない様に）
            IEnumerable<SvnLogEventArgs> cllObjectAdded;

            // Projectフォルダ移行後はObjecttypeで判断してObjectファイルの存在を調べる
            if ("Folder Format" == objDetail.ObjectType)
            {
                // Because && binds tighter than ||, an entry exactly equal to the path matches
                // here with any action, while entries below it must be additions.
                cllObjectAdded = cllSvnLogs.Where(log => log.Revision <= lUpperRevision
                                                         && null != log.ChangedPaths
                                                         && log.ChangedPaths.Any(x => x.Action == SvnChangeAction.Add && x.Path.Contains(sFilePath + "/") // Path配下のFolderが対象
                                                                                   || 0 == string.Compare(x.Path, sFilePath, true)));//（Path含む）
            }
            else
            {
                cllObjectAdded = cllSvnLogs.Where(log => log.Revision <= lUpperRevision
                                                         && null != log.ChangedPaths
                                                         && log.ChangedPaths.Any(x => x.Action == SvnChangeAction.Add && string.Compare(x.Path, sFilePath, true) == 0));
            }
            if (cllObjectAdded.Any())
            {
                // lAddedRevision is the newest addition at or below the upper limit, or -1 if
                // there is none. History before it belongs to an earlier lifetime and is handled
                // by the later recursion.
                lAddedRevision = cllObjectAdded.Max(x => x.Revision);
            }

            // 追加リビジョンがオブジェクトの先祖フォルダの新規登録リビジョンより前の場合は、先祖フォルダ登録リビジョンまで調査対象とする
            List<string> lstAddPath = sFilePath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // When the top-level folder (for example '/P' for '/P/Q/obj') was added after the
            // object's own addition, the later of the two additions becomes the lower bound for
            // the searches below.
            if (0 < lstAddPath.Count)  // "/"なら除く
            {
                string sFolderPath = "/" + lstAddPath[0];

                cllObjectAdded = cllSvnLogs.Where(log => log.Revision <= lUpperRevision
                                                         && null != log.ChangedPaths
                                                         && log.ChangedPaths.Any(x => x.Action == SvnChangeAction.Add && 0 == string.Compare(x.Path, sFolderPath, true)));

                if (cllObjectAdded.Any())
                {
                    long lParrentFolderAdded = cllObjectAdded.Max(x => x.Revision);
                    if (lAddedRevision < lParrentFolderAdded)
                    {
                        lAddedRevision = lParrentFolderAdded;
                    }
                }
            }

            // 先祖フォルダの経路をそれぞれ検索
            while (0 < lstAddPath.Count)
            {
                // Folder Format以外は末尾を除いたフォルダを対象とする
                if ("Folder Format" != objDetail.ObjectType)
                {
                    // For ordinary objects the last segment is dropped before the search, so the
                    // first pass looks at the containing folder. For 'Folder Format' the object
                    // folder itself is searched first and the segment is dropped afterwards. Each
                    // pass goes one level up until no segment is left.
                    lstAddPath.RemoveAt(lstAddPath.Count - 1);
                }

                // フォルダ配下のファイルが属するフォルダ名(パス)
                string sContainerFolder = "/" + string.Join("/", lstAddPath);

                // フォルダの削除ログをすべて収集
                List<SvnLogEventArgs> lstFolderLogs = cllSvnLogs.Where(log => log.Revision > lAddedRevision
                                                                              && log.Revision <= lUpperLimitRevision
                                                                              && null != log.ChangedPaths
                                                                              && log.ChangedPaths.Any(x => x.Action == SvnChangeAction.Delete && 0 == string.Compare(x.Path, sContainerFolder, true)))
                                                                           .ToList();

                // Folder Formatの場合は検索後に末尾を除く
                if ("Folder Format" == objDetail.ObjectType)
                {
                    // The deletion search above uses the range after lAddedRevision up to the
                    // caller's lUpperLimitRevision, not the computed lUpperRevision. When the
                    // caller gave no limit (zero or less), that range is empty and no ancestor
                    // deletions are collected in this call.
                    lstAddPath.RemoveAt(lstAddPath.Count - 1);
                }

                // 収集したログからLogInfoを作成しリストに追加
                foreach (SvnLogEventArgs svnLog in lstFolderLogs)
                {
                    // フォルダ変更種別作成
                    SvnChangeItem svnFolderChangedItem;
                    // Projectフォルダ移行後はObjecttypeで判断してObjectファイルの存在を調べる
                    if ("Folder Format" == objDetail.ObjectType)
                    {
                        // A 'Folder Format' entry is recorded with the first changed path below
                        // the container or equal to the object. An ordinary entry is recorded with
                        // the deleted container itself.
                        svnFolderChangedItem = svnLog.ChangedPaths.First(item => item.Path.Contains(sContainerFolder + "/") // Path配下のFolderが対象
                                                                                 || 0 == string.Compare(item.Path, sFilePath, true));//（Path含む）
                    }
                    else
                    {
                        svnFolderChangedItem = svnLog.ChangedPaths.First(item => 0 == string.Compare(item.Path, sContainerFolder, true));
                    }

                    // # ログ同一判定はRevisionで判断
                    if (!lstObjectLogs.Any(x => x.Revision == svnLog.Revision))
                    {
                        // One entry per revision: a revision already listed, by this call or a
                        // recursive one, is not added again.
                        lstObjectLogs.Add(CreateDetailLog(svnFolderChangedItem, svnLog));
                    }
                }
            }

            // # オブジェクトファイルのログを作成　
            var fetch = new Func<List<SvnLogEventArgs>>(() =>
            {
                // Projectフォルダ移行後はObjecttypeで判断してObjectファイルの存在を調べる
                if ("Folder Format" == objDetail.ObjectType)
                {
                    // fetch collects the logs from lAddedRevision to lUpperRevision inclusive that
                    // touch the object, or for 'Folder Format' anything under it. It is evaluated
                    // twice: for the main scan and for the earlier-lifetime step at the end.
                    return cllSvnLogs.Where(log => null != log.ChangedPaths && log.Revision <= lUpperRevision && log.Revision >= lAddedRevision
                                               && log.ChangedPaths.Any(item => item.Path.Contains(sFilePath + "/") // Path配下のFolderが対象
                                                                               || 0 == string.Compare(item.Path, sFilePath, true))).ToList();//（Path含む）
                }
                else
                {
                    return cllSvnLogs.Where(log => null != log.ChangedPaths && log.Revision <= lUpperRevision && log.Revision >= lAddedRevision
                                               && log.ChangedPaths.Any(item => StringUtility.EqualsOrdinalIgnoreCase(sFilePath, item.Path))).ToList();
                }
            });

            // When no revision touching the object was found, the scan of its own changes, and
            // with it copy and replace detection, is skipped.
            if (lUpperRevision > 0L)
            {
                foreach (SvnLogEventArgs svnLog in fetch())
                {
                    SvnChangeItem svnChangedItem;

                    // Projectフォルダ移行後はObjecttypeで判断してObjectファイルの存在を調べる
                    if ("Folder Format" == objDetail.ObjectType)
                    {
                        svnChangedItem = svnLog.ChangedPaths.First(item => item.Path.Contains(sFilePath + "/") // Path配下のFolderが対象
                                                                           || 0 == string.Compare(item.Path, sFilePath, true));//（Path含む）
                    }
                    else
                    {
                        svnChangedItem = svnLog.ChangedPaths.First(item => 0 == string.Compare(item.Path, sFilePath, true));
                    }

                    if (!lstObjectLogs.Any(x => x.Revision == svnLog.Revision))
                    {
                        if ("Folder Format" == objDetail.ObjectType)
                        {
                            ObjectLogInfo sRenameFileLog = CreateDetailLog(svnChangedItem, svnLog);

                            // 配下のパスの変更はオブジェクトの変更として扱う
                            if (SVN_MANAGEMENT_ACTION_DELETE == sRenameFileLog.Action || SVN_MANAGEMENT_ACTION_ADD == sRenameFileLog.Action || SVN_MANAGEMENT_ACTION_MODIFY == sRenameFileLog.Action)
                            {
                                // For 'Folder Format', a change to any item below the object is
                                // recorded as a Modify of the object itself, with the path
                                // replaced by the object path.
                                if (sFilePath != sRenameFileLog.Path)
                                {
                                    sRenameFileLog.Action = SVN_MANAGEMENT_ACTION_MODIFY;
                                    sRenameFileLog.Path = sFilePath;
                                }
                            }
                            lstObjectLogs.Add(sRenameFileLog);
                        }
                        else
                        {
                            lstObjectLogs.Add(CreateDetailLog(svnChangedItem, svnLog));
                        }
                    }

                    // Copy and replace detection stops looking once a log has set
                    // targetSvnChangeItem.
                    if (null == targetSvnChangeItem)
                    {
                        // 過去にファイルがリネームまたは、別のパスへ移動されたか調査
                        // Projectフォルダ移行後はObjecttypeで判断してObjectファイルの存在を調べる
                        if ("Folder Format" == objDetail.ObjectType)
                        {
                            targetSvnChangeItem = svnLog.ChangedPaths.Where(item => item.Action == SvnChangeAction.Add
                                                                                    && item.Path.Contains(sFilePath + "/") // Path配下のFolderが対象
                                                                                    || 0 == string.Compare(item.Path, sFilePath, true)).FirstOrDefault();//（Path含む）
                        }
                        else
                        {
                            targetSvnChangeItem = svnLog.ChangedPaths.Where(item => item.Action == SvnChangeAction.Add && string.Compare(item.Path, sFilePath, true) == 0).FirstOrDefault();
                        }
                        // An addition without a copy source is the object's creation: tracking
                        // stops and no copy is followed. An addition with a copy source stays in
                        // targetSvnChangeItem and is followed after the loop.
                        if (null != targetSvnChangeItem && string.IsNullOrEmpty(targetSvnChangeItem.CopyFromPath))
                        {
                            bIsTracking = false;
                            targetSvnChangeItem = null;
                        }
                        // 名前変更されていないか
                        SvnChangeItem renameOrMovedPath = svnLog.ChangedPaths.Where(item => item.Action == SvnChangeAction.Replace
                                                                                        && !string.IsNullOrEmpty(item.CopyFromPath)
                                                                                        && StringUtility.EqualsOrdinalIgnoreCase(sFilePath, item.Path)).FirstOrDefault();
                        // A replacement of the exact path by a copy ends the scan at once and is
                        // followed like a copy. It takes precedence over a copy addition found in
                        // the same log.
                        if (null != renameOrMovedPath)
                        {
                            bIsTracking = false;
                            targetSvnChangeItem = renameOrMovedPath;
                            break;
                        }
                    }
                }
            }

            // コピー、名前変更が行われていた場合は遡る。
            if (null != targetSvnChangeItem)
            {
                // The copy source is searched with its copy-from revision as the upper limit, so
                // the older history of the source is appended to the same list.
                ExtractObjectLogs(cllSvnLogs, targetSvnChangeItem.CopyFromPath, objDetail, targetSvnChangeItem.CopyFromRevision, ref lstObjectLogs);
            }

            // フォルダ操作履歴追跡
            if (bIsTracking)
            {
                // フォルダ名変更/移動
                long lLatestLogRevision = lUpperRevision;
                List<KeyValuePair<SvnChangeItem, SvnLogEventArgs>> lstFolderChangedLogs;
                string sBeforeFolderChangedNameFilePath;
                // Only while tracking: ancestor folders are checked for having been created as
                // copies, meaning a folder rename or move. If a pre-move path of the object
                // appears in the logs, each such folder change is recorded and the old path is
                // searched below the oldest of those revisions.
                TrackBeforeFolderChangeNameOrMovePath(cllSvnLogs, sFilePath, lUpperRevision, out lstFolderChangedLogs, out sBeforeFolderChangedNameFilePath);

                if (!string.IsNullOrEmpty(sBeforeFolderChangedNameFilePath))
                {
                    foreach (KeyValuePair<SvnChangeItem, SvnLogEventArgs> logPath in lstFolderChangedLogs)
                    {
                        bool bLatestLogAppx = true;
                        // プロジェクトフォルダ配下のフォルダ変更はフォルダ名変更として扱わない
                        if (logPath.Key.Path.EndsWith("/" + OBJECT_PROJECT_FOLDER))
                        {
                            // A folder change whose path ends in '/' + OBJECT_PROJECT_FOLDER and
                            // is longer than that suffix alone, meaning the marker folder sits
                            // inside another folder, is recorded with its own action instead of as
                            // a folder rename.
                            if (logPath.Key.Path.Length > ("/" + OBJECT_PROJECT_FOLDER).Length)
                            {
                                bLatestLogAppx = false;
                            }
                        }
                        //rename前のログを二重追加防止.
                        if (!lstObjectLogs.Any(x => x.Revision == logPath.Value.Revision))
                        {
                            lstObjectLogs.Add(CreateDetailLog(logPath.Key, logPath.Value, bLatestLogAppx));
                        }

                        // lLatestLogRevision ends as the lowest revision among the recorded folder
                        // changes, never above lUpperRevision.
                        if (lLatestLogRevision > logPath.Value.Revision)
                        {
                            lLatestLogRevision = logPath.Value.Revision;
                        }
                    }

                    ExtractObjectLogs(cllSvnLogs, sBeforeFolderChangedNameFilePath, objDetail, lLatestLogRevision, ref lstObjectLogs);
                }
            }

            // # 新規登録イベントまで辿れなかった場合
            if (0L < lUpperRevision && !bIsTracking && null == targetSvnChangeItem)
            {
                // 最後に辿ったLogから
                List<SvnLogEventArgs> lstChangedPartityLogs = fetch();
                // When this lifetime began with a plain addition, history before it is searched
                // for an earlier lifetime of the same path. If the fetched logs start at r12, the
                // path is searched again with r11 as the upper limit. Nothing happens when that
                // limit would be r0 or lower, including when fetch is empty.
                long lPartNextRevision = (lstChangedPartityLogs.Any() ? lstChangedPartityLogs.Min(x => x.Revision) : 0L) - 1L;
                if (0L < lPartNextRevision)
                {
                    ExtractObjectLogs(cllSvnLogs, sFilePath, objDetail, lPartNextRevision, ref lstObjectLogs);
                }
            }
        }

        /// <summary>フォルダ操作履歴追跡</summary>
        private void TrackBeforeFolderChangeNameOrMovePath(Collection<SvnLogEventArgs> cllSvnLogs, string sFilePath, long lUpperLimitRevision, out List<KeyValuePair<SvnChangeItem, SvnLogEventArgs>> lstFolderChangedLogs, out string sBeforeFolderChangedNameFilePath)
        {
            // Both outputs start empty, and stay empty whenever the walk finds no earlier path of
            // the object.
            lstFolderChangedLogs = new List<KeyValuePair<SvnChangeItem, SvnLogEventArgs>>();
            sBeforeFolderChangedNameFilePath = string.Empty;

            if (cllSvnLogs == null || cllSvnLogs.Count < 1)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(sFilePath))
            {
                return;
            }

            // The last segment is the object name and stays fixed. The remaining segments form the
            // folder chain that is walked upward. A path with no folder returns with no result.
            List<string> lstPath = sFilePath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string sTargetFileName = lstPath[lstPath.Count - 1];
            lstPath.RemoveAt(lstPath.Count - 1);

            if (lstPath.Count < 1)
            {
                return;
            }

            long lCheckRevision = lUpperLimitRevision;
            SvnChangeItem replaceLog = null;
            List<string> lstInsertPaths = new List<string>();
            string sPathBeforeChangedName = string.Empty;
            while (0 < lstPath.Count)
            {
                // フォルダ配下のファイルが属するフォルダ
                string sContainFolderPath = "/" + string.Join("/", lstPath);

                // For the current folder, the newest log at or below lCheckRevision that added
                // exactly that folder as a copy is taken. A check revision of zero or less allows
                // any revision.
                SvnLogEventArgs lastReplacedLog = cllSvnLogs.Where(log => (log.Revision <= lCheckRevision || 0L >= lCheckRevision)
                                                                          && null != log.ChangedPaths
                                                                          && log.ChangedPaths.Any(x => x.Action == SvnChangeAction.Add && !string.IsNullOrEmpty(x.CopyFromPath) && 0 == string.Compare(x.Path, sContainFolderPath, true)))
                                                            .OrderByDescending(x => x.Revision)
                                                            .FirstOrDefault();
                replaceLog = null;
                if (null != lastReplacedLog)
                {
                    replaceLog = lastReplacedLog.ChangedPaths.Where(x => x.Action == SvnChangeAction.Add && 0 == string.Compare(x.Path, sContainFolderPath, true)).FirstOrDefault();
                }

                if (null != replaceLog && string.IsNullOrEmpty(replaceLog.CopyFromPath))
                {
                    // コピー元のない追加なので追跡終了
                    return;
                }

                // When the folder was not created by a copy, its name moves to the front of
                // lstInsertPaths so it can be re-appended below an ancestor's copy source, and the
                // walk goes one level up.
                if (null == replaceLog)
                {
                    // コピーによる追加履歴がないので、フォルダ名変更と判定しない
                    lstInsertPaths.Insert(0, lstPath[lstPath.Count - 1]);
                    lstPath.RemoveAt(lstPath.Count - 1);
                }
                else
                {
                    // Example: for object '/P/Sub/x' with '/P' copied from '/Old' at r15, 'Sub' is
                    // set aside, '/P' matches, the chain becomes 'Old','Sub', the check revision
                    // becomes 15, and '/Old/Sub/x' is the candidate path.
                    lstFolderChangedLogs.Add(new KeyValuePair<SvnChangeItem, SvnLogEventArgs>(replaceLog, lastReplacedLog));

                    // 名称変更/移動により変更されたパスを存在していたであろうパスに再構築
                    lstPath.Clear();
                    lstPath.AddRange(replaceLog.CopyFromPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries));
                    lstPath.AddRange(lstInsertPaths);
                    lstInsertPaths.Clear();

                    lCheckRevision = replaceLog.CopyFromRevision;

                    // パスを抽出/再構築
                    sPathBeforeChangedName = "/" + string.Join("/", lstPath) + "/" + sTargetFileName;

                    // The candidate is accepted only if some log at or below the copy revision
                    // mentions it, ignoring case. Otherwise the loop continues from the rebuilt
                    // chain, so several nested moves can be followed one after another.
                    if (cllSvnLogs.Where(log => (log.Revision <= lCheckRevision || 0L >= lCheckRevision)
                                                && null != log.ChangedPaths
                                                && log.ChangedPaths.Any(y => 0 == string.Compare(y.Path, sPathBeforeChangedName, true)))
                                  .Any())
                    {
                        sBeforeFolderChangedNameFilePath = sPathBeforeChangedName;
                        // 過去の履歴ファイルが見つかった。
                        return;
                    }
                }
            }
        }

        /// <summary>変更されたファイルの拡張子から、チェックアウトを行うべきパスを生成する</summary>
        /// <param name="strPath">追加または修正対象のパス</param>
        /// <param name="strType">オブジェクト種別</param>
        /// <returns>チェックアウトを行うべきパスを返す</returns>
        private string CreateCopyFromPath(string strPath, string strType)
        {
            // ELVIVIA Navigatorの場合
            if ("ELVIVIA Navigator" == strType
                && Path.GetFileName(strPath).ToLower() == OBJECT_PROJECT_FOLDER.ToLower()) // プロジェクトフォルダ以下で変更があった場合を対象とする
            {
                // A fixed subfolder is appended only for the single object type string compared
                // above, and only when the last path segment is the project folder marker,
                // ignoring case. Any other input is returned unchanged.
                return strPath + @"/_hdb";
            }

            // 上記以外はそのまま
            return strPath;
        }

        /// <summary>フォルダの追加時のコミットログから変更対象を追加するパスを特定する</summary>
        /// <param name="argLog">コミットログ</param>
        /// <param name="strPath">対象となる追加の起こったパス</param>
        /// <returns>対象となるパス</returns>
        private string DecidePath(Collection<SvnLogEventArgs> argLog, string strPath)
        {
            // Pathの取得ができなかった際のパス格納コレクション
            string strWorkArea = strPath;

            // strWorkArea starts as the input path and is replaced only when a parent folder is
            // found in the logs.
            if (argLog != null && 0 < argLog.Count)
            {
                // 取得に成功するまでのループチェック情報
                bool bFoundFlg = false;

                // Logs are scanned from the last entry to the first, and paths are compared
                // exactly and case-sensitively. An exact hit returns strPath unchanged.
                for (int iDataNum = argLog.Count() - 1; 0 <= iDataNum; iDataNum--)
                {
                    if (argLog[iDataNum].ChangedPaths != null)
                    {
                        for (int iItem = 0; iItem < argLog[iDataNum].ChangedPaths.Count; iItem++)
                        {
                            if (argLog[iDataNum].ChangedPaths[iItem].Path == strPath)
                            {
                                // パスが一致した場合
                                bFoundFlg = true;
                                break;
                            }
                        }

                        if(bFoundFlg)
                        {
                            break;
                        }
                    } // end if

                } // end For 

                // Pathの取得に失敗した場合：原本Pathからフォルダを遡っていき追加Pathを再取得する
                if (!bFoundFlg)
                {
                    // Otherwise parent folders are tried one by one. Path.GetDirectoryName returns
                    // a backslash path, which is turned back into '/': '/A/B/c' becomes '/A/B',
                    // then '/A', then '/'. The first parent found in any log is returned; if none
                    // is found, the original path is.
                    string tmpStrWorkArea = strPath;
                    while (!bFoundFlg && !string.IsNullOrWhiteSpace(tmpStrWorkArea) && string.Compare("/", tmpStrWorkArea) != 0)
                    {
                        tmpStrWorkArea = Path.GetDirectoryName(tmpStrWorkArea).Replace("\\", "/");
                        for (int iDataNum = argLog.Count() - 1; 0 <= iDataNum; iDataNum--)
                        {
                            if (argLog[iDataNum].ChangedPaths != null)
                            {
                                for (int iItem = 0; iItem < argLog[iDataNum].ChangedPaths.Count; iItem++)
                                {
                                    if (argLog[iDataNum].ChangedPaths[iItem].Path == tmpStrWorkArea)
                                    {
                                        strWorkArea = tmpStrWorkArea; // 追加され変更されたパスを見つけた場合は戻り値用 Pathを更新
                                        bFoundFlg = true;
                                        break;
                                    }
                                }

                                if(bFoundFlg)
                                {
                                    break;
                                }
                            } // end if

                        } // end For 
                    } // end While                    
                } // end if
            }

            return strWorkArea;
        }

        /// <summary>変更アクション作成</summary>
        private string GetAction(SvnChangeItem item)
        {
            // Replace is reported as Modify, and a null item or an unlisted action gives an empty
            // string. CreateDetailLog and GetFolderChangeActionName use the same mapping.
            string strAction = string.Empty;

            if (null != item)
            {
                switch (item.Action)
                {
                    case SvnChangeAction.Add:
                        {
                            strAction = SVN_MANAGEMENT_ACTION_ADD;
                        }

                        break;
                    case SvnChangeAction.Delete:
                        {
                            strAction = SVN_MANAGEMENT_ACTION_DELETE;
                        }

                        break;
                    case SvnChangeAction.Modify:
                        {
                            strAction = SVN_MANAGEMENT_ACTION_MODIFY;
                        }

                        break;
                    case SvnChangeAction.Replace:
                        {
                            strAction = SVN_MANAGEMENT_ACTION_MODIFY;
                        }

                        break;
                    default:
                        {
                            break;
                        }

                }
            }

            return strAction;
        }

        #region 共通処理
        /// <summary>クライアントを取得する</summary>
        private bool GetClient(out uint uiReturnCode)
        {
            // Creates the shared client only when none exists yet, returning the creation result
            // and code.
            bool bResult = true;
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            if (null == client)
            {
                //新規に接続を確立する
                bResult = CreateSVNClient(out uiReturnCode);
            }

            return bResult;
        }

        /// <summary>ターゲットのパスがコピーパスが存在する最新のリビジョンに再設定する</summary>
        /// <param name="argLog">コミットログ</param>
        /// <param name="lCopyPathRevision">コピーパスのリビジョン</param>
        /// <param name="strPath">更新された対象のターゲットのパス</param>
        /// <returns>ターゲットが存在していたリビジョン</returns>
        private long ReviseCopyPathRevision(Collection<SvnLogEventArgs> argLog, long lCopyPathRevision, string strPath)
        {
            // A value of -1 means no copy revision and is returned as is. Otherwise logs are
            // scanned in collection order, and the revision of the first log at or below
            // lCopyPathRevision that changed exactly strPath is returned. With logs r30, r20, r10
            // in that order, a limit of 25 and changes at r20 and r10, the result is 20.
            long lCopyPathRevisionResult = lCopyPathRevision;

            if (argLog != null && 0 < argLog.Count)
            {
                if (-1 != lCopyPathRevision)
                {
                    bool bFLag;
                    for (int iLog = 0; iLog < argLog.Count; ++iLog)
                    {
                        if (argLog[iLog].Revision <= lCopyPathRevision)
                        {
                            bFLag = false;
                            for (int iItem = 0; iItem < argLog[iLog].ChangedPaths.Count; ++iItem)
                            {
                                SvnChangeItem log = argLog[iLog].ChangedPaths[iItem];
                                if (log.Path.Equals(strPath))
                                {
                                    bFLag = true;
                                    break;
                                }
                            }

                            if (bFLag)
                            {
                                lCopyPathRevisionResult = argLog[iLog].Revision;
                                break;
                            }
                        }
                    }
                }
            }

            return lCopyPathRevisionResult;
        }

        /// <summary>
        /// 親フォルダを遡り、指定パスと一致するフォルダがあるか調べる。
        /// </summary>
        /// <param name="strFilePathData">調査元のフルパス</param>
        /// <param name="strTargetPath">検索するパス</param>
        /// <returns>一致するフォルダがあればTRUE なければFALSE</returns>
        public bool SearchLog(string strFilePathData, string strTargetPath)
        {
            // 変数宣言
            string[] strDirs;
            string strDir;
            bool bLogFlag = false;
            string strTargetDataPath = string.Empty;

            // 初期化
            strDirs = Path.GetDirectoryName(strFilePathData).Split('\\');
            strDir = string.Empty;

            // Example: 'C:\a\b\c.txt' gives directory segments 'C:','a','b', so strDir becomes
            // 'C:/a/b' for the comparison and strTargetDataPath becomes 'C:\a\b' for the next
            // level.
            for (int loop = 0; loop < strDirs.Count(); loop++)
            {
                // 最後の要素は区切り文字を付けない
                if (loop == strDirs.Count() - 1)
                {
                    strTargetDataPath = strTargetDataPath + strDirs[loop];
                    strDir = strDir + strDirs[loop];
                }
                else
                {
                    // それ以外は区切り文字を付けて連結する
                    strTargetDataPath = strTargetDataPath + strDirs[loop] + @"\";
                    strDir = strDir + strDirs[loop] + @"/";

                }
            }

            // The comparison is exact and case-sensitive. On a miss the method recurses on the
            // parent, so 'C:/a/b' is tried, then 'C:/a'. It stops when the directory has exactly
            // two segments, so the drive root alone is never compared.
            bLogFlag = strTargetPath == strDir ? true : false;

            // 一致しない場合は親フォルダを調査する
            if (!bLogFlag && 2 != strDirs.Count())
            {
                // 再帰処理
                bLogFlag = SearchLog(strTargetDataPath, strTargetPath);
            }

            return bLogFlag;
        }

        /// <summary>任意のリビジョンをエクスポート</summary>
        /// <param name="strFolderPath">リポジトリ上の相対パス</param>
        /// <param name="strOutputPath">出力先パス</param>
        /// <param name="lRev">エクスポートするリビジョン</param>
        /// <returns>成功ならTRUE 失敗ならFALSE</returns>
        public bool Export(string strFolderPath, string strOutputPath, long lRev, bool bDeleteFlag, out uint uiReturnCode, string specifiedRepository = null)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            SvnRevision rev;
            string fileFullPathUrl;
            SvnUriTarget svnUri;
            string strMessage = string.Empty;
            SvnException svnException = null;

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }

                if (!bResult)
                {
                    return bResult;
                }

                // リポジトリから指定したフォルダをエクスポートする
                string path = ConvertURLEscape(strFolderPath);

                // 最新リビジョンの場合
                if (NO_REVISION == lRev)
                {
                    // An empty or null specifiedRepository selects GetSVNRepository(). CheckOut
                    // passes an explicit URL when it checked out from a server given in its
                    // arguments.
                    fileFullPathUrl = string.IsNullOrEmpty(specifiedRepository) ? Path.Combine(GetSVNRepository(), path) : Path.Combine(specifiedRepository, path);
                    svnUri = new SvnUriTarget(fileFullPathUrl);
                }
                else
                {
                    // 指定リビジョンのエクスポートの場合
                    rev = new SvnRevision(lRev);
                    fileFullPathUrl = string.IsNullOrEmpty(specifiedRepository) ? Path.Combine(GetSVNRepository(), path) : Path.Combine(specifiedRepository, path);
                    svnUri = new SvnUriTarget(fileFullPathUrl, rev);
                }

                //----有無チェック----//
                string tempFilePath = string.IsNullOrEmpty(specifiedRepository) ? Path.Combine(GetSVNRepository(), Path.GetDirectoryName(path)) : Path.Combine(specifiedRepository, Path.GetDirectoryName(path));
                SvnUriTarget Target2Directory = new SvnUriTarget(tempFilePath);
                Collection<SvnListEventArgs> AllList = null;

                SvnListArgs args = new SvnListArgs();
                // With bDeleteFlag, the listing covers only direct children and its result is not
                // used, so the export is always attempted. Without it, the listing is recursive, a
                // matching name anywhere below the parent counts, and a missing name ends the call
                // with true and nothing exported.
                args.Depth = SvnDepth.Children;
                if (!bDeleteFlag)
                {
                    args.Depth = SvnDepth.Infinity;
                }

                // Export対象ファイルの存在判定
                if (NO_REVISION == lRev)
                {
                    client.GetList(Target2Directory, args, out AllList);
                }
                else
                {
                    tempFilePath = string.IsNullOrEmpty(specifiedRepository) ? Path.Combine(GetSVNRepository(), Path.GetDirectoryName(path)) : Path.Combine(specifiedRepository, Path.GetDirectoryName(path));
                    Target2Directory = new SvnUriTarget(tempFilePath, new SvnRevision(lRev));
                    client.GetList(Target2Directory, args, out AllList);
                }
                string strFileName = Path.GetFileName(strFolderPath);
                // Names are compared ignoring case. If the listing itself failed, AllList can be
                // null, and the resulting exception ends in the general catch as a system error.
                if (!bDeleteFlag && !AllList.Any(c => c.Name.ToLower() == strFileName.ToLower()))
                {
                    return true;
                }

                // SVNファイルのエクスポートメソッド用変数宣言
                SvnExportArgs svnExportArgs = new SvnExportArgs();
                // Overwrite lets the export replace files that already exist at strOutputPath.
                svnExportArgs.Overwrite = true;
                bResult = client.Export(svnUri, strOutputPath, svnExportArgs);

                // SVNのエクスポートから戻ってきた値がfalseの場合
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_EXPORT;
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                // すべてのメッセージを取得して判定。(表面のメッセージは「Error」でしか判定できないため)
                if (ex.RootCause != null) { strMessage = ex.RootCause.Message; }
                uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            if (!bResult && string.Empty != strMessage)
            {
                //パスを渡してclean upが走る可能性を示唆
                List<string> resultStringList = new List<string>();
                resultStringList.Add(ConvertURLEscape(strFolderPath));
                resultStringList.Add(strOutputPath);
                ChangeErrorCode(strMessage, svnException, resultStringList, ref uiReturnCode);
                SetCleanUpPath(resultStringList);
            }

            return bResult;
        }

        /// <summary>対象リポジトリフォルダの配下にあるファイルパスをすべて取得</summary>
        public bool GetList(string strTargetPath, bool isAllChild, out List<string> strPathList, out uint uiReturnCode)
        {
            strPathList = new List<string>();
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            try
            {
                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                // リポジトリから指定したフォルダを取得する
                string path = ConvertURLEscape(strTargetPath);
                SvnUriTarget svnUri = new SvnUriTarget(Path.Combine(GetSVNRepository(), path));

                SvnListArgs args = new SvnListArgs();
                Collection<SvnListEventArgs> svnFileListEventArgsCol = null;

                // Children returns only direct entries; Infinity returns every entry below. Paths
                // are relative to the target, with '/' turned into '\', so 'Sub/f.txt' becomes
                // 'Sub\f.txt'. Entries with an empty relative path are skipped, and folders are
                // kept.
                args.Depth = isAllChild ? SvnDepth.Infinity : SvnDepth.Children;

                if (!client.GetList(svnUri, args, out svnFileListEventArgsCol))
                {
                    return false;
                }

                // ファイルパスリストの生成
                // フォルダパスも格納する
                strPathList.AddRange(
                    svnFileListEventArgsCol.Where(item => !string.IsNullOrEmpty(item.Path))
                        .Select(item => item.Path.Replace(SVN_PATH_SEPARATOR, WINDOWS_PATH_SEPARATOR))
                    );
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            return true;
        }

        /// <summary>対象リポジトリフォルダの配下にある指定種別のパスをすべて取得する</summary>
        /// <param name="strTargetPath">対象リポジトリフォルダ</param>
        /// <param name="isAllChild">配下をすべて取得する場合はtrue</param>
        /// <param name="svnPathType">取得するアイテムの種別</param>
        /// <param name="strPathList">取得したパスのリスト</param>
        /// <param name="uiReturnCode">リザルトコード</param>
        public bool GetRepoFileList(string strTargetPath, bool isAllChild, int svnPathType, out List<string> strPathList, out uint uiReturnCode)
        {
            strPathList = new List<string>();
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            try
            {
                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                // リポジトリから指定したフォルダを取得する
                string path = ConvertURLEscape(strTargetPath);
                SvnUriTarget svnUri = new SvnUriTarget(Path.Combine(GetSVNRepository(), path));

                SvnListArgs args = new SvnListArgs();
                Collection<SvnListEventArgs> svnFileListEventArgsCol = null;

                args.Depth = isAllChild ? SvnDepth.Infinity : SvnDepth.Children;

                if (!client.GetList(svnUri, args, out svnFileListEventArgsCol))
                {
                    return false;
                }

                // ファイルパスリストの生成
                var nodeKind = SvnNodeKind.File;
                // svnPathType equal to SVN_ITEM_TYPE_FOLDER (2) keeps folders. Any other value
                // keeps files.
                if (SVN_ITEM_TYPE_FOLDER == svnPathType)
                {
                    nodeKind = SvnNodeKind.Directory;
                }
                // Each result is prefixed with the entry's BasePath before '/' is turned into '\',
                // so results are not relative to strTargetPath as in GetList.
                strPathList.AddRange(
                    svnFileListEventArgsCol.Where(item => !string.IsNullOrEmpty(item.Path) && nodeKind == item.Entry.NodeKind)
                                           .Select(item => Path.Combine(item.BasePath, item.Path).Replace(SVN_PATH_SEPARATOR, WINDOWS_PATH_SEPARATOR))
                    );
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            return true;
        }

        /// <summary>対象リポジトリにファイルが存在するかチェックする</summary>
        public bool ExistsFile(string strTargetPath, out bool bIsExists, out uint uiReturnCode, string specifiedRepository = null)
        {
            bIsExists = false;
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            try
            {
                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                string path = ConvertURLEscape(strTargetPath);
                SvnUriTarget svnUri = string.IsNullOrEmpty(specifiedRepository ) ? new SvnUriTarget(Path.Combine(GetSVNRepository(), path)) : new SvnUriTarget(Path.Combine(specifiedRepository, path));

                Collection<SvnListEventArgs> svnFileListEventArgsCol = null;

                // A false return from GetList leaves bIsExists false and the success code set. Any
                // returned entry counts as the target existing.
                if (!client.GetList(svnUri, out svnFileListEventArgsCol))
                {
                    return false;
                }

                bIsExists = svnFileListEventArgsCol.Any();
            }
            catch (SvnFileSystemException ex)
            {
                // A not-found filesystem error is a valid answer: true with bIsExists false. Other
                // filesystem errors return false with a system code.
                if (ex.SvnErrorCode == SvnErrorCode.SVN_ERR_FS_NOT_FOUND)
                {
                    // パスが存在しない
                    return true;
                }
                else
                {
                    uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                    return false;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            return true;
        }

        /// <summary>SVN接続にClientを作成</summary>
        private bool CreateSVNClient(out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            bool bResult = true;
            try
            {
                // clientがすでにある場合は「Dispose」
                if (null != client)
                {
                    // Any existing client is disposed first, so after this method the field holds
                    // only the newly created instance.
                    client.Dispose();
                    client = null;
                }

                // Clientを取得し継続接続を確立する
                client = new SvnClient();

                string pwd = String.Empty;
                string ProgramData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData); //ProgramData
                string eAppDatafilepath = Path.Combine(ProgramData, @"ELVIVIA\iQAppPortal\Data\Client\iQAppPortal.txt");

                if (File.Exists(eAppDatafilepath))
                {
                    string[] lines = File.ReadAllLines(eAppDatafilepath);
                    // When the data file under the common application data folder exists, the
                    // password is the last eight characters of its fifth line; otherwise an empty
                    // password is used. A file with fewer than five lines, or a fifth line shorter
                    // than eight characters, throws into the catch. The new client then stays in
                    // the field without credentials, and a system error is reported.
                    pwd = lines[4].Substring(lines[4].Length - 8, 8);
                }
                // The credentials pair the default user ID from SVNServiceDef with that password.
                // The SSL trust handler is attached to the same new client.
                NetworkCredential s = new NetworkCredential(SVNServiceDef.SVNSERVICE_DEFAULT_USERID, pwd);

                // 既定のユーザー名でアクセスするためのクレデンシャルを設定
                client.Authentication.DefaultCredentials = s;
                // SSL証明書の検証処理
                client.Authentication.SslServerTrustHandlers += new EventHandler<SvnSslServerTrustEventArgs>(Authentication_SslServerTrustHandlers);
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;
        }

        #region リポジトリパス取得
        /// <summary>ソース管理リポジトリ(SVN)作業エリア部のパスを取得する</summary>
        public string GetSVNRepository()
        {
            string strReposityory = string.Empty;
            // Repository 1 maps to ".../svn/fenreVia" and any other ID is appended, so ID 3 gives
            // ".../svn/fenreVia3".
            if (REPOSITORY_01 != m_iRepositoryID)
            {
                strReposityory = m_iRepositoryID.ToString();
            }

            return string.Format(@"https://{0}:{1}/svn/fenreVia{2}", m_strServerName, m_iPort, strReposityory);
        }

        /// <summary>ソース管理リポジトリ(SVN)作業エリア部のパスを取得する</summary>
        public string GetSVNRepository(string strServerAddress, int iPort, int iRepositoryID)
        {
            // Same format as the field-based overload, built from the arguments. CheckOut and the
            // second CheckSVNConnection use it to reach another server without changing the
            // fields.
            string strReposityory = string.Empty;
            if (REPOSITORY_01 != iRepositoryID)
            {
                strReposityory = iRepositoryID.ToString();
            }

            return string.Format(@"https://{0}:{1}/svn/fenreVia{2}", strServerAddress, iPort, strReposityory);
        }

        /// <summary>プライマリサーバへ切り替え</summary>
        public void ChangePrimaryServer(string strServerAddress, int iPort, int iRepositoryID)
        {
            // サーバアドレスをセット
            m_strServerName = strServerAddress;

            // ポート番号をセット
            m_iPort = iPort;

            // リポジトリIDをセット
            m_iRepositoryID = iRepositoryID;
        }
        #endregion  // リポジトリパス取得

        /// <summary>CleanUp記録用のpathをクリアします。</summary>
        public void CleanUpPathClear()
        {
            // Forgets every recorded folder without cleaning it. After this, TryCleanUp no longer
            // blocks on those folders.
            m_CleanUpPathList.Clear();
        }

        /// <summary>パス名をエスケープする</summary>
        private string ConvertURLEscape(string strUnEscapedPath)
        {
            string strEscapedPath = strUnEscapedPath;

            // '%' must be replaced first so the '%' in the later '%23' and '%24' is not escaped
            // again. Example: 'a#b%c' becomes 'a#b%25c', then 'a%23b%25c'.
            if (0 <= strUnEscapedPath.IndexOf("%"))
            {
                strEscapedPath = strEscapedPath.Replace("%", "%25");
            }
            if (0 <= strUnEscapedPath.IndexOf("#"))
            {
                strEscapedPath = strEscapedPath.Replace("#", "%23");
            }
            // '$' is escaped as well, so a path containing OBJECT_PROJECT_FOLDER has both of its
            // '$' characters escaped. No other character is changed.
            if (0 <= strUnEscapedPath.IndexOf("$"))
            {
                strEscapedPath = strEscapedPath.Replace("$", "%24");
            }

            return strEscapedPath;
        }

        /// <summary>エラー詳細を読み取りエラーコードを必要に応じて変換する</summary>
        /// <param name="strErrorMessage">エラー詳細</param>
        /// <param name="svnException">SVNサービスのフィードバックエラー</param>
        /// <param name="strPathList">操作対象となったオブジェクト群</param>
        /// <param name="uiReturnCode">不具合があった場合に返すエラーコード</param>
        /// <returns>エラーコードの変換が行われたか True 実施された/False:実施されなかった</returns>
        private bool ChangeErrorCode(string strErrorMessage, SvnException svnException, List<string> strPathList, ref uint uiReturnCode)
        {
            // Tries, in order, the exception's Windows code, its SVN or APR code, the 'readonly'
            // text, and then paths named in the message. The first rule that decides sets
            // uiReturnCode; otherwise the caller's code is kept.
            bool bDecideReadOnlyFile = false;
            List<string> filePathsInErrorMessage = new List<string>();
            List<string> lockedList = new List<string>();

            // Windowsエラーの判定
            if (null != svnException && svnException.WindowsErrorCode != SvnWindowsErrorCode.None)
            {
                // Socket refusal, unreachable host and access denied are checked first. When any
                // Windows code is present, the SVN code checks are skipped, and unmatched Windows
                // codes fall through to the message checks.
                switch (svnException.WindowsErrorCode)
                {
                    case SvnWindowsErrorCode.WSAECONNREFUSED:
                    case SvnWindowsErrorCode.WSAEHOSTUNREACH:
                        {
                            // サーバに接続できない
                            uiReturnCode = RESULTCODE_ERROR_NETWORK;
                            return true;
                        }
                    case SvnWindowsErrorCode.ERROR_ACCESS_DENIED:
                        {
                            uiReturnCode = RESULTCODE_ERROR_FILE_ACCESS_PRIVILEGES;
                            return true;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            // Svnエラーの判定
            else if (null != svnException && svnException.SvnErrorCode != SvnErrorCode.None)
            {
                switch (svnException.SvnErrorCode)
                {
                    case SvnErrorCode.SVN_ERR_IO_UNIQUE_NAMES_EXHAUSTED:
                        {
                            uiReturnCode = RESULTCODE_ERROR_SVN_UNIQUE_NAMES_EXHAUSTED;
                            return true;
                        }
                    case SvnErrorCode.SVN_ERR_WC_NOT_WORKING_COPY:
                        {
                            uiReturnCode = RESULTCODE_ERROR_SVN_NOT_WORKING_COPY;
                            return true;
                        }
                    default:
                        {
                            break;
                        }
                }

                // The APR connection failure is checked only after the named SVN codes did not
                // match.
                if (APR_ERROR_CONNECTION_FAILED == (int)svnException.AprErrorCode)
                {
                    // サーバに接続できない
                    uiReturnCode = RESULTCODE_ERROR_NETWORK;
                    return true;
                }
            }

            // 言語依存を避けてメッセージ中の「readonly」から判定
            int iIndex = strErrorMessage.IndexOf("readonly", StringComparison.OrdinalIgnoreCase);
            // 'readonly' anywhere in the root-cause message, in any letter case, means an
            // access-privilege error, whatever language the rest of the message is in.
            if (-1 != iIndex)
            {
                // ReadOnly
                uiReturnCode = RESULTCODE_ERROR_FILE_ACCESS_PRIVILEGES;
                return true;
            }

            // メッセージに対象ファイルのパスが含まれていたら、
            // そのファイルがアクセス可能かどうかで判定する
            foreach (string str in strPathList)
            {
                string currentMsg = strErrorMessage;
                try
                {
                    // Each occurrence of the target path in the message is examined in turn. After
                    // each one, the search restarts one character further on, so the next
                    // occurrence is found.
                    while (string.Empty != currentMsg)
                    {
                        // 対象ファイルパスがメッセージにあるかを検索
                        int iChkSame = currentMsg.IndexOf(str, StringComparison.OrdinalIgnoreCase);
                        if (-1 == iChkSame)
                        {
                            break;
                        }

                        // 対象ファイルパス以降の文字列を取得
                        string strSubPath = currentMsg.Substring(currentMsg.IndexOf(str, StringComparison.OrdinalIgnoreCase));
                        // From the match, characters are cut from the right until the rest names
                        // an existing file. With target 'C:\wc\A' and a message naming
                        // 'C:\wc\A\b.txt', the file 'C:\wc\A\b.txt' is found. Cutting stops at the
                        // target itself, so the longest existing file path wins.
                        for (int iChar = strSubPath.Length; 0 < iChar; --iChar)
                        {
                            // 右側から1文字ずつ切り落として
                            // ファイルパスとしてあり得るかチェック
                            string strSubSubPath = strSubPath.Substring(0, iChar);
                            if (File.Exists(strSubSubPath))
                            {
                                // 存在するファイルのパスを記録する
                                if (!lockedList.Contains(strSubSubPath))
                                {
                                    lockedList.Add(strSubSubPath);
                                }
                                break;
                            }
                            // 対象パスまで切り落とした場合は終了
                            if (strSubSubPath.Equals(str, StringComparison.OrdinalIgnoreCase))
                            {
                                break;
                            }
                        }

                        // 残り文字列を格納して再判定用
                        currentMsg = strSubPath.Substring(1);
                    }
                }
                catch
                {
                }

                // 見つかったパスが変わっていた場合は再判定
                if (filePathsInErrorMessage.Count != lockedList.Count)
                {
                    // Each newly found file is opened once with exclusive read-write access.
                    // UnauthorizedAccessException means no access rights and IOException means
                    // another process holds it; the first such result ends the whole search. Files
                    // that open normally leave the code unchanged.
                    foreach (string strLookingFor in lockedList)
                    {
                        if (!filePathsInErrorMessage.Contains(strLookingFor))
                        {
                            // アクセス可能か判定
                            filePathsInErrorMessage.Add(strLookingFor);
                            FileStream fileHandle = null;
                            try
                            {
                                fileHandle = new FileStream(
                                    strLookingFor,
                                    FileMode.Open,
                                    FileAccess.ReadWrite,
                                    FileShare.None);
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // ファイルにアクセス権限がない場合
                                uiReturnCode = RESULTCODE_ERROR_FILE_ACCESS_PRIVILEGES;
                                bDecideReadOnlyFile = true;
                                break;
                            }
                            catch (IOException)
                            {
                                // ファイルが開かれていた場合
                                uiReturnCode = RESULTCODE_ERROR_ANOTHER_PROCESS_USING;
                                bDecideReadOnlyFile = true;
                                break;
                            }
                            finally
                            {
                                if (null != fileHandle)
                                {
                                    fileHandle.Close();
                                }
                            }
                        }
                    }

                    // アクセス拒否か共有ロックの判定まで終えていたらループを抜ける
                    if (bDecideReadOnlyFile)
                    {
                        break;
                    }
                } //  end if
            }// end foreach
            // Returns true when a rule set the code. All callers here ignore the return value and
            // read uiReturnCode.
            return bDecideReadOnlyFile;
        }

        /// <summary>clean upを必要とするパスを記録する</summary>
        /// <param name="strPathList">
        /// clean upを必要とするファイルのフルパスリストでファイルのコレクションであること</param>
        /// <remarks>記録するパスはフォルダとする</remarks>
        public void SetCleanUpPath(List<string> strPathList)
        {
            foreach (string strPath in strPathList)
            {
                // Files map to their folder. Folders that exist are skipped. Paths that are
                // neither, such as a deleted file, are checked and recorded as given.
                string strFolderPath = string.Empty;
                SvnErrorCode svnErrorCode = SvnErrorCode.None;

                // ファイルならフォルダのパス
                if (File.Exists(strPath))
                {
                    strFolderPath = Path.GetDirectoryName(strPath);
                }
                else
                {
                    if (Directory.Exists(strPath))
                    {
                        continue;
                    }

                    strFolderPath = strPath;
                }
                // リストに含まれていたら記録しない
                if (false == m_CleanUpPathList.Contains(strFolderPath))
                {
                    // clean upが必要か確認する
                    try
                    {
                        Collection<SvnInheritedPropertyListEventArgs> svnInheritedPropertyListEventArgsCol;
                        // The probe uses the shared client directly. Any exception other than
                        // SvnException, including one from a missing client, is swallowed and
                        // nothing is recorded.
                        client.GetInheritedPropertyList(strFolderPath, out svnInheritedPropertyListEventArgsCol);
                    }
                    catch (SvnException ex)
                    {
                        svnErrorCode = ex.SvnErrorCode;
                    }
                    catch
                    {
                    }

                    // Only folders whose probe reports SVN_ERR_WC_CLEANUP_REQUIRED are recorded.
                    // Paths from a failed operation that still pass the probe are not.
                    if (SvnErrorCode.SVN_ERR_WC_CLEANUP_REQUIRED == svnErrorCode)
                    {
                        m_CleanUpPathList.Add(strFolderPath);
                    }
                }
            }
        }

        /// <summary>記録済みのclean up用パスをclean upする</summary>
        /// <param name="uiReturnCode">処理結果</param>
        /// <returns>処理結果 true:未解消のパスなし / false 未解消のパスあり</returns>
        public bool TryCleanUp(out uint uiReturnCode)
        {
            SvnErrorCode svnErrorCode = SvnErrorCode.None;
            bool bResult = true;

            uiReturnCode = RESULTCODE_SUCCESS_OK;
            List<string> folderList = new List<string>();
            // Without a client the list is not examined and true is returned, even if it holds
            // folders.
            if (null == client)
            {
                return true;
            }

            foreach (string filepath in m_CleanUpPathList)
            {
                svnErrorCode = SvnErrorCode.None;
                // clean upが必要か確認する
                try
                {
                    Collection<SvnInheritedPropertyListEventArgs> svnInheritedPropertyListEventArgsCol;
                    // A successful probe means the folder no longer needs clean-up, so it is
                    // marked as resolved.
                    bool bIsValid = client.GetInheritedPropertyList(filepath, out svnInheritedPropertyListEventArgsCol);
                    if (bIsValid)
                    {
                        folderList.Add(filepath);
                    }
                }
                catch (SvnException ex)
                {
                    svnErrorCode = ex.SvnErrorCode;
                }
                catch
                {
                }

                // A recorded folder that is no longer a working copy sets the warning code but is
                // never removed. Every later TryCleanUp then returns false, and every method that
                // calls it stops early, until CleanUpPathClear empties the list.
                if (SvnErrorCode.SVN_ERR_WC_NOT_WORKING_COPY == svnErrorCode)
                {
                    // 作業コピーではない
                    uiReturnCode = RESULTCODE_WARNING_SVN_NOT_WORKING_COPY;
                }
                else if (SvnErrorCode.SVN_ERR_WC_CLEANUP_REQUIRED == svnErrorCode)
                {
                    // A folder that still needs clean-up is cleaned again. Success marks it
                    // resolved.
                    svnErrorCode = SvnErrorCode.None;
                    // clean upする必要のあるフォルダを
                    // 再度clean upする
                    try
                    {
                        bool bIsValid = client.CleanUp(filepath);
                        if (bIsValid)
                        {
                            folderList.Add(filepath);
                        }
                    }
                    catch (SvnException ex)
                    {
                        svnErrorCode = ex.SvnErrorCode;
                    }
                    catch
                    {
                    }
                    // A failed retry stops the loop with RESULTCODE_ERROR_SVN_CLEANUP. Folders
                    // resolved before it are still removed below.
                    if (SvnErrorCode.None != svnErrorCode)
                    {
                        // 再度clean upに失敗した場合
                        bResult = false;
                        uiReturnCode = RESULTCODE_ERROR_SVN_CLEANUP;
                        break;
                    }
                }
            }

            // Removal happens after the loop because the list is still being enumerated inside it.
            foreach (string folder in folderList)
            {
                // 解消したパスを記録から除く
                m_CleanUpPathList.Remove(folder);
            }

            // 未解消の記録用path存在するならfalse;
            if (0 != m_CleanUpPathList.Count)
            {
                // Any folder still recorded makes the result false, including one whose probe
                // threw a non-SVN exception, and uiReturnCode may then still be success.
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// コミット対象のファイルが最新であるか調べる
        /// </summary>
        /// <returns>true:最新 / false:最新でない</returns>
        public bool CheckFileRevision(List<string> strCommitList, out List<string> strConflictList, out uint uiReturnCode)
        {
            bool bResult = true;
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            SvnException svnException = null;

            strConflictList = new List<string>();

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            // フォルダはチェックしない
            List<string> strFileList = new List<string>();
            // Only paths that exist as files are checked; directories and missing paths are left
            // out. A list with no files passes with true.
            foreach (string strCommit in strCommitList)
            {
                if (File.Exists(strCommit))
                {
                    strFileList.Add(strCommit);
                }
            }

            // フォルダしか存在していないので、判定しない
            if (0 == strFileList.Count)
            {
                return true;
            }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // ファイルの巡回
                foreach (string strFile in strFileList)
                {
                    SvnPathTarget target = new SvnPathTarget(Path.Combine(new string[] { strFile }));
                    Collection<SvnFileVersionEventArgs> svnFileVersionEventArgsCol;

                    // The versions of the working-copy file are retrieved. More than one version
                    // counts as the file not being at the latest revision: the file is put in
                    // strConflictList and the loop stops at this first one.
                    bResult = client.GetFileVersions(target, out svnFileVersionEventArgsCol);
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                        break;
                    }

                    if (1 < svnFileVersionEventArgsCol.Count)
                    {
                        // ２つのバージョンが存在しているならば、最新リビジョンではない
                        strConflictList.Add(strFile);
                        uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                        bResult = false;
                        break;
                    }
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && null != svnException)
            {
                string strErrorMessage = string.Empty;
                if (svnException.RootCause != null) { strErrorMessage = svnException.RootCause.Message; }
                // The whole commit list, folders included, is passed to ChangeErrorCode, which may
                // replace the code with an access or network result.
                ChangeErrorCode(strErrorMessage, svnException, strCommitList, ref uiReturnCode);
            }

            return bResult;
        }

        /// <summary>
        /// コミット対象のiqapファイルの最新ログのリビジョンが最終変更リビジョンと同じか
        /// </summary>
        /// <returns>true:同じ / false:違う</returns>
        public bool CheckFenreviaRevision(List<string> strCommitList, out List<string> strConflictList, out uint uiReturnCode)
        {
            bool bResult = true;
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            SvnException svnException = null;

            strConflictList = new List<string>();

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiReturnCode);
            if (!bResult) { return bResult; }

            // フォルダはチェックしない
            List<string> strFileList = new List<string>();
            // Only existing files whose names end with OBJECT_FILE_EXTENSION are compared.
            // EndsWith here is case-sensitive.
            foreach (string strCommit in strCommitList)
            {
                // .iqapファイル かつ ファイルが存在するか
                if (strCommit.EndsWith(OBJECT_FILE_EXTENSION) && File.Exists(strCommit))
                {
                    strFileList.Add(strCommit);
                }
            }

            // Iqapファイルが存在しないので、判定しない
            if (0 == strFileList.Count)
            {
                return true;
            }

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                // ファイルの巡回
                foreach (string strFile in strFileList)
                {
                    // For each file, the newest log entry of its working-copy path is compared
                    // with the LastChangeRevision from its info. For example, r51 against r48 puts
                    // the file in strConflictList with RESULTCODE_ERROR_SVN_COMMAND. An empty log
                    // makes First() throw, which ends as RESULTCODE_ERROR_SVN_GET_FILE_VERSION.
                    long lLocalLogRevision = 0L;
                    long lSvnLogRevision = 0L;
                    SvnLogArgs slog = new SvnLogArgs();
                    slog.Limit = 1;

                    // コミットログコレクションの生成
                    Collection<SvnLogEventArgs> logList;

                    // コミットログコレクション取得
                    bResult = client.GetLog(strFile, slog, out logList);
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                        break;
                    }

                    // コミットログから最新リビジョン取得
                    lLocalLogRevision = logList.First().Revision;

                    // 最終変更リビジョンを取得
                    SvnPathTarget target = new SvnPathTarget(Path.Combine(new string[] { strFile }));
                    SvnInfoEventArgs svnInfoEventArgs;
                    bResult = client.GetInfo(target, out svnInfoEventArgs);
                    if (!bResult)
                    {
                        uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                        break;
                    }
                    lSvnLogRevision = svnInfoEventArgs.LastChangeRevision;
                    if (lLocalLogRevision != lSvnLogRevision)
                    {
                        // リビジョンが違うならば、最新リビジョンではない
                        strConflictList.Add(strFile);
                        uiReturnCode = RESULTCODE_ERROR_SVN_COMMAND;
                        bResult = false;
                        break;
                    }
                }
            }
            catch (SvnException ex)
            {
                svnException = ex;
                uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                bResult = false;
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SVN_GET_FILE_VERSION;
                bResult = false;
            }

            // メッセージから判定
            if (!bResult && null != svnException)
            {
                string strErrorMessage = string.Empty;
                if (svnException.RootCause != null) { strErrorMessage = svnException.RootCause.Message; }
                ChangeErrorCode(strErrorMessage, svnException, strCommitList, ref uiReturnCode);
            }

            return bResult;
        }

        /// <summary>リポジトリ上でFolderのリネーム・移動</summary>
        public bool RemoteMove(string strFromRelativePath, string strToRelativePath, string strComment, out uint uiReturnCode)
        {
            // 変数宣言
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    // 新規に接続を確立する
                    bResult = CreateSVNClient(out uiReturnCode);
                }
                if (!bResult)
                {
                    return bResult;
                }

                SvnMoveArgs moveArgs = new SvnMoveArgs();
                moveArgs.LogMessage = strComment;

                Uri fromUri = new Uri(Path.Combine(GetSVNRepository(), ConvertURLEscape(strFromRelativePath)));
                Uri toUri = new Uri(Path.Combine(GetSVNRepository(), ConvertURLEscape(strToRelativePath)));

                // Server-side move: both URLs are built from escaped relative paths, and the move
                // is committed at once with strComment as its log message. No working copy is
                // involved, and failures are not passed to ChangeErrorCode.
                bResult = client.RemoteMove(fromUri, toUri, moveArgs);

                // SVNのMoveから戻ってきた値がfalseの場合
                if (!bResult)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_MOVERENAME;
                }

            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>対象リポジトリパス配下の対象ファイルすべてを取得</summary>
        public bool GetList(string strTargetPath, bool isAllChild, long revition, out List<string> strPathList, out uint uiReturnCode)
        {
            strPathList = new List<string>();
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            try
            {
                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                // リポジトリから指定したフォルダを取得する
                string strPath = ConvertURLEscape(strTargetPath);
                // Same as the other GetList, but the listing is taken at the given revision
                // instead of the newest one.
                SvnUriTarget svnUri = new SvnUriTarget(Path.Combine(GetSVNRepository(), strPath), revition);

                SvnListArgs args = new SvnListArgs();
                Collection<SvnListEventArgs> svnFileListEventArgsCol = null;

                args.Depth = isAllChild ? SvnDepth.Infinity : SvnDepth.Children;

                if (!client.GetList(svnUri, args, out svnFileListEventArgsCol))
                {
                    return false;
                }

                // フォルダパスリストの生成
                // ファイルパスも格納する
                strPathList.AddRange(
                    svnFileListEventArgsCol
                        .Where(e => !string.IsNullOrEmpty(e.Path)) // パスは取得できる筈なのでnullチェックは念のため
                        .Select(e => e.Path.Replace('/', '\\')).ToList());
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            return true;
        }

        /// <summary>リポジトリの最新リビジョンを取得</summary>
        public bool GetLatestRepositoryRevision(out long latestRevision ,out uint returnCode)
        {
            returnCode = RESULTCODE_SUCCESS_OK;
            latestRevision = 0;
            bool result = false;

            try
            {
                if (null == client && !CreateSVNClient(out returnCode))
                {
                    return result;
                }

                Collection<SvnLogEventArgs> logList;
                Uri cmdLineUri = new Uri(GetSVNRepository());
                SvnLogArgs slog = new SvnLogArgs();
                slog.Limit = 1;

                // The single newest log entry at the repository root gives the latest revision. A
                // false GetLog returns false with the success code still set.
                bool logResult = client.GetLog(cmdLineUri, slog, out logList);
                if (!logResult)
                {
                    return result;
                }
                latestRevision = logList.First().Revision;

                result = true;
            }
            catch( SvnException )
            {
                returnCode = RESULTCODE_ERROR_NETWORK;
            }
            catch
            {
                returnCode = RESULTCODE_ERROR_SYSTEM;
            }

            return result;
        }

        /// <summary>指定リビジョンでのフォルダ以下の変更ログ情報を取得</summary>
        public bool GetFolderDetailLogs(string sRelativeFolderPath, long lAtRevision, out List<ObjectLogInfo> lstFolderDetailLogs, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            lstFolderDetailLogs = new List<ObjectLogInfo>();

            try
            {
                if (lAtRevision < 0L)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                    return false;
                }

                // クライアントが空の時はCreate
                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                // 指定リビジョンのログを取得
                Uri cmdLineUri = null;
                string strRepo = GetSVNRepository();
                string strTempPath = ConvertURLEscape(sRelativeFolderPath);
                string strTargetLogPath = "/" + strTempPath.Replace("\\", "/");
                Collection<SvnLogEventArgs> logList = null;
                // A range with the same revision at both ends returns just the log of lAtRevision.
                SvnLogArgs slog = new SvnLogArgs(new SvnRevisionRange(lAtRevision, lAtRevision));

                // The loop body runs once: it either breaks after GetLog or returns from the
                // catch.
                while (null == logList)
                {
                    try
                    {
                        cmdLineUri = new Uri(strRepo);
                        client.GetLog(cmdLineUri, slog, out logList);

                        break;
                    }
                    catch (SvnException ex)
                    {
                        // A missing path or unrelated resources gives RESULTCODE_ERROR_SVN_LOG, a
                        // refused connection a network error, and any other SVN failure a system
                        // error.
                        if (ex.SvnErrorCode == SvnErrorCode.SVN_ERR_FS_NOT_FOUND || ex.SvnErrorCode == SvnErrorCode.SVN_ERR_CLIENT_UNRELATED_RESOURCES)
                        {
                            //SVN_ERR_FS_NOT_FOUND:経路が存在しない
                            uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                            return false;
                        }
                        else if (ex.SubversionErrorCode == ERROR_CONNECTION_REFUSED)
                        {
                            // サーバへの接続が拒否された
                            uiReturnCode = RESULTCODE_ERROR_NETWORK;
                            return false;
                        }
                        else
                        {
                            // リポジトリ取得エラー
                            uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                            return false;
                        }
                    }
                }

                if (null == logList || !logList.Any())
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                    return false;
                }

                SvnLogEventArgs svnLog = logList.First();
                // The prefix is built from the unescaped path, because changed paths in the log
                // are not escaped. StartsWith is case-sensitive and keeps the folder and
                // everything below it.
                string strSearchPath = "/" + sRelativeFolderPath.Replace("\\", "/");
                lstFolderDetailLogs.AddRange(svnLog.ChangedPaths
                                                   .Where(item => item.Path.StartsWith(strSearchPath))
                                                   .Select(item => CreateDetailLog(item, svnLog)));
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }
            return true;
        }

        /// <summary>詳細ログ作成メソッド</summary>
        private ObjectLogInfo CreateDetailLog(SvnChangeItem svnChangedItem, SvnLogEventArgs svnLog, bool bIsFolderRename = false)
        {
            string action = string.Empty;

            switch (svnChangedItem.Action)
            {
                case SvnChangeAction.Add:
                    {
                        action = SVN_MANAGEMENT_ACTION_ADD;
                    }

                    break;
                case SvnChangeAction.Delete:
                    {
                        action = SVN_MANAGEMENT_ACTION_DELETE;
                    }

                    break;
                case SvnChangeAction.Modify:
                    {
                        action = SVN_MANAGEMENT_ACTION_MODIFY;
                    }

                    break;
                case SvnChangeAction.Replace:
                    {
                        action = SVN_MANAGEMENT_ACTION_MODIFY;
                    }

                    break;
                default:
                    {
                        action = string.Empty;
                    }

                    break;
            }

            // Folder-rename entries are always reported as Modify, whatever the SVN action.
            if (bIsFolderRename)
            {
                action = SVN_MANAGEMENT_ACTION_MODIFY;
            }

            // FileChangePath lists every path changed in that revision, not only this item's path.
            // Time is converted to local time.
            ObjectLogInfo resPathLog = new ObjectLogInfo()
            {
                Action = action,
                Path = svnChangedItem.Path,
                Revision = svnLog.Revision,
                LogMessage = svnLog.LogMessage,
                Time = svnLog.Time.ToLocalTime(),
                IsFolderRenamedLog = bIsFolderRename,
                FileChangePath = svnLog.ChangedPaths.Select(a => a.Path).ToList(),
            };

            return resPathLog;
        }

        /// <summary>フォルダの最終Revisionを取得する</summary>
        public bool GetLastedRevisionOfFolder(string sRelativeFolderPath, out long lLastedRevision, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            lLastedRevision = NO_REVISION;

            List<ObjectLogInfo> lstRevisions;
            // NO_REVISION makes GetFolderLogs walk up from the folder with an unrestricted log. A
            // successful GetFolderLogs always adds at least one entry, so Max has data.
            if (!GetFolderLogs(sRelativeFolderPath, NO_REVISION, out lstRevisions, out uiReturnCode))
            {
                return false;
            }
            if (lstRevisions.Count < 0)
            {
                return false;
            }

            // 最大のリビジョンを最終リビジョンとする
            lLastedRevision = lstRevisions.Max(log => log.Revision);

            return true;
        }

        /// <summary>フォルダ更新ログ情報取得メソッド</summary>
        public bool GetFolderLogs(string sRelativeFolderPath, long lUpperLimitRevision, out List<ObjectLogInfo> lstFolderLogs, out uint uiReturnCode)
        {
            uiReturnCode = RESULTCODE_SUCCESS_OK;
            lstFolderLogs = new List<ObjectLogInfo>();

            try
            {
                // クライアントが空の時はCreate
                if (null == client && !CreateSVNClient(out uiReturnCode))
                {
                    return false;
                }

                // フォルダが対象なのでCommitしたオブジェクトフォルダに関するログを取得
                Uri cmdLineUri = null;
                string strRepo = GetSVNRepository();
                string strTempPath = ConvertURLEscape(sRelativeFolderPath);
                string strTargetLogPath = "/" + strTempPath.Replace("\\", "/");
                string strSearchPath = sRelativeFolderPath.Replace("\\", "/");
                Collection<SvnLogEventArgs> logList = null;
                // A non-negative limit restricts the log to r1 up to the limit. A negative limit
                // leaves slog null, and the full log is requested.
                SvnLogArgs slog = lUpperLimitRevision >= 0L ? new SvnLogArgs(new SvnRevisionRange(1L, lUpperLimitRevision)) : null;
                List<string> strPathList = null;

                // With no limit (zero or less), the search starts at the folder's own URL and
                // walks up through each parent to the repository root. With a limit, only the
                // repository root is tried. Example: 'A\B' tries the root plus '/A/B', then '/A',
                // then the root alone.
                bool bOldPTCase = (lUpperLimitRevision <= 0L);//旧プロジェクトパスケース特定.

                if (bOldPTCase)
                {
                    strPathList = strSearchPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                else//ProjectフォルダケースでCommitログを取得する際
                {
                    strPathList = new List<string>();
                }
                strPathList.Insert(0, strRepo);

                // フォルダ移行前の旧フォルダをパスを遡ってログを探しに行く
                while (0 < strPathList.Count)
                {
                    try
                    {
                        // The last segment is removed before the request, so a failure or a miss
                        // moves on to the parent on the next pass.
                        cmdLineUri = new Uri(ConvertURLEscape(string.Join("/", strPathList)));
                        strPathList.RemoveAt(strPathList.Count - 1); // 親フォルダ探索前にRemoveしておく

                        if (null != slog)
                        {
                            client.GetLog(cmdLineUri, slog, out logList);
                        }
                        else
                        {
                            client.GetLog(cmdLineUri, out logList);
                        }
                    }
                    catch(SvnException ex)
                    {
                        if(ex.SvnErrorCode == SvnErrorCode.SVN_ERR_FS_NOT_FOUND || ex.SvnErrorCode == SvnErrorCode.SVN_ERR_CLIENT_UNRELATED_RESOURCES)
                        {
                            //SVN_ERR_FS_NOT_FOUND:経路が存在しない
                            logList = null;
                        }
                        else if (ex.SubversionErrorCode == ERROR_CONNECTION_REFUSED)
                        {
                            // サーバへの接続が拒否された
                            uiReturnCode = RESULTCODE_ERROR_NETWORK;
                            return false;
                        }
                        else
                        {
                                // リポジトリ取得エラー
                                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                                return false;
                        }
                    }

                    // A log with no directory change at this level counts as a miss, and the walk
                    // continues upward. Once the root has been tried too, logList stays null and
                    // the method reports RESULTCODE_ERROR_SVN_LOG.
                    if (null != logList)
                    {
                        // 親の場所でコミットログを取得できてしまうので、フォルダのログがあるかを判定する
                        if (logList.Any(log => null != log.ChangedPaths && log.ChangedPaths.Any(path => path.NodeKind == SvnNodeKind.Directory)))
                        {
                            break;
                        }
                        else // フォルダのコミットログがないならば、ヒットしてないことにして親フォルダの探索を続行させる
                        {
                            logList = null;
                        }
                    }
                }

                if (null == logList || !logList.Any())
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                    return false;
                }

                // The folder path is passed unescaped with a leading '/', matching changed-path
                // entries, and NO_REVISION makes the extraction use the newest fetched revision as
                // its limit.
                bool bIsSuccess = ExtractFolderLogs("/" + strSearchPath, NO_REVISION, logList, ref lstFolderLogs);
                if (!bIsSuccess)
                {
                    uiReturnCode = RESULTCODE_ERROR_SVN_LOG;
                    return false;
                }
            }
            catch
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }
            return true;
        }

        /// <summary>指定フォルダ配下にあるファイルログ情報を抽出する</summary>
        private bool ExtractFolderLogs(string sRelativeURLFolderPath, long lUpperLimitRevision, Collection<SvnLogEventArgs> cllSvnLogs, ref List<ObjectLogInfo> lstFolderLogs)
        {
            // 上限リビジョンが不定の場合は取得したログの最大値を使用
            if (lUpperLimitRevision < 0L)
            {
                // A negative limit becomes the newest revision in the collection. The collection
                // is not empty here, because callers pass only logs that have entries.
                lUpperLimitRevision = cllSvnLogs.Max(log => log.Revision);
            }

            // 指定リビジョンにより調査対象のフォルダログ絞込
            List<SvnLogEventArgs> lstFilteredLogs = cllSvnLogs.Where(log => null != log.ChangedPaths
                                                                            && log.ChangedPaths.Any(path => log.Revision <= lUpperLimitRevision
                                                                                                            && ((path.NodeKind == SvnNodeKind.Directory && path.Path.Equals(sRelativeURLFolderPath, StringComparison.OrdinalIgnoreCase))
                                                                                                                || path.Path.StartsWith(sRelativeURLFolderPath + "/", StringComparison.OrdinalIgnoreCase))))
                                                            .OrderByDescending(log => log.Revision).ToList();
            
            // No log touching the folder or its contents up to the limit makes the extraction
            // fail. Below, the newest addition of the folder is the lower bound; if there is none,
            // Max on an empty set throws and the caller's catch reports a system error.
            if(lstFilteredLogs == null|| !lstFilteredLogs.Any())
            {
               return false;
            }
            

            // フォルダ作成のログを取得
            IEnumerable<SvnLogEventArgs> cllAddedFolderLogs = lstFilteredLogs.Where(log => null != log.ChangedPaths
                                                               && log.ChangedPaths.Any(path => path.Action == SvnChangeAction.Add && path.NodeKind == SvnNodeKind.Directory && path.Path.Equals(sRelativeURLFolderPath, StringComparison.OrdinalIgnoreCase)));

            // フォルダ作成のリビジョンを取得
            long lRevisionAddedFolder = cllAddedFolderLogs.Max(log => log.Revision);

            // 作成リビジョンより前のログは除外
            lstFilteredLogs = lstFilteredLogs.Where(log => log.Revision >= lRevisionAddedFolder).ToList();

            // ログ情報作成
            lstFolderLogs.AddRange(lstFilteredLogs.Select(log => CreateFolderLogInfo(log, sRelativeURLFolderPath)));

            // 作成時にコピー元のフォルダが存在する場合は遡って抽出する
            SvnLogEventArgs svnLog = cllAddedFolderLogs.FirstOrDefault(log => log.Revision == lRevisionAddedFolder);
            // Entries before the folder's addition have been dropped, and each remaining log
            // became one folder entry. The addition is then checked for a copy source.
            IEnumerable<SvnChangeItem> chgSvnItems = svnLog.ChangedPaths.Where(path => !string.IsNullOrEmpty(path.CopyFromPath)
                                                                                        && path.NodeKind == SvnNodeKind.Directory
                                                                                        && path.Path.Equals(sRelativeURLFolderPath, StringComparison.OrdinalIgnoreCase));
            // パスのリビジョンは実質一つのため
            SvnChangeItem svnChgItem = chgSvnItems.FirstOrDefault();
            if (null != svnChgItem)
            {
                // コピー元のパスとリビジョンで再度抽出する
                string sCheckFolderPath = svnChgItem.CopyFromPath;
                long lCheckRevision = svnChgItem.CopyFromRevision;

                // A folder created as a copy continues with its source's history up to the
                // copy-from revision. For example, '/New' copied from '/Old' at r20 continues with
                // '/Old' limited to r20. The result of that recursion becomes the result of this
                // call.
                return ExtractFolderLogs(sCheckFolderPath, lCheckRevision, cllSvnLogs, ref lstFolderLogs);
            }
            return true;
        }

        /// <summary>フォルダログのLogInfo作成メソッド</summary>
        private ObjectLogInfo CreateFolderLogInfo(SvnLogEventArgs svnLogs, string sRelativeFolderPath)
        {
            // 調査対象フォルダの変更を探す
            SvnChangeItem svnObjFolderChangedPathItem = svnLogs.ChangedPaths.FirstOrDefault(path => path.Path.Equals(sRelativeFolderPath, StringComparison.OrdinalIgnoreCase));
            // A log that changed only items inside the folder has no entry for the folder itself
            // and is reported as Modify. An addition with a copy source is treated as Replace,
            // which GetFolderChangeActionName also reports as Modify.
            SvnChangeAction svnchgaction = (null != svnObjFolderChangedPathItem) ? svnObjFolderChangedPathItem.Action : SvnChangeAction.Modify;
            if (null != svnObjFolderChangedPathItem && !string.IsNullOrEmpty(svnObjFolderChangedPathItem.CopyFromPath))
            {
                svnchgaction = SvnChangeAction.Replace;
            }

            ObjectLogInfo resFolderLog = new ObjectLogInfo()
            {
                Action = GetFolderChangeActionName(svnchgaction),
                LogMessage = svnLogs.LogMessage,
                Path = sRelativeFolderPath,
                Revision = svnLogs.Revision,
                Time = svnLogs.Time.ToLocalTime(),
                FileChangePath = svnLogs.ChangedPaths.Select(a => a.Path).ToList(),
            };

            return resFolderLog;
        }

        /// <summary>SvnChangeActionに対応する変更履歴の文字列表現を返却します</summary>
        private string GetFolderChangeActionName(SvnChangeAction changeAction)
        {
            switch (changeAction)
            {
                case SvnChangeAction.Add:
                    return SVN_MANAGEMENT_ACTION_ADD;
                case SvnChangeAction.Delete:
                    return SVN_MANAGEMENT_ACTION_DELETE;
                case SvnChangeAction.Modify:
                    return SVN_MANAGEMENT_ACTION_MODIFY;
                case SvnChangeAction.Replace:
                    return SVN_MANAGEMENT_ACTION_MODIFY;
                default:
                    return string.Empty;
            }
        }

        /// <summary>相当するパスのinformationを取得</summary>
        /// <param name="relativePath">リポジトリのパスの接尾辞</param>
        /// <param name="resultCode">リザルトコード</param>
        /// <param name="result">{relativePath, nodeEnum} 相対パスとノード種別</param>
        /// <returns>成功=true/失敗=false</returns>
        public bool GetInfo(string relativePath, out SvnGetInfo result, out uint resultCode)
        {
            resultCode = RESULTCODE_SUCCESS_OK;
            result = null;

            // clean up用パスが存在する場合、clean upする
            if (!TryCleanUp(out resultCode)) { return false; }

            try
            {
                if (null == client && !CreateSVNClient(out resultCode))
                {
                    return false;
                }
                // The relative path is escaped and joined to the repository URL, so the info
                // describes the repository node, not a working-copy item.
                SvnUriTarget svnUri = new SvnUriTarget(Path.Combine(GetSVNRepository(), ConvertURLEscape(relativePath)));
                SvnInfoEventArgs svnInfo = null;

                client.GetInfo(svnUri, out svnInfo);
                // A node kind missing from NodeKindConvertTable throws KeyNotFoundException, which
                // ends in the general catch as a system error.
                result = (new SvnGetInfo { RelativePath = relativePath, NodeKind = NodeKindConvertTable[svnInfo.NodeKind] });

                return true;
            }
            catch (SvnException ex)
            {
                // エラーが発生したときはSVNエラーメッセージとエラーコードから判定
                string strErrorMessage = ex.RootCause != null ? ex.RootCause.Message : string.Empty;
                // The path list is empty, so only the exception codes and the 'readonly' text can
                // change the code. Any other SVN failure returns false with resultCode still at
                // its earlier success value.
                ChangeErrorCode(strErrorMessage, ex, new List<string>(), ref resultCode);
                return false;
            }
            catch
            {
                resultCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }
        }
        #endregion

        #region キャッシュ処理関連
        /// <summary>キャッシュ処理を操作する</summary>
        /// <param name="settings">判定に使用する設定クラス</param>
        public void ResetCacheSettings(common.SvnServiceManagerCache settings)
        {
            // Replaces the settings object held by the cache manager that the three path caches
            // are registered with.
            m_cacheMng.CacheSettings = settings;
        }

        #endregion

        #region Svnリビジョン検証処理

        /// <summary>指定のリビジョン間のSVNの違いの要約を取得する</summary>
        /// <param name="lSourceRev">ローカルリビジョンナンバー</param>
        /// <param name="lTargetRev">リポジトリリビジョンナンバー</param>
        /// <param name="strSourceFolderName">ローカルリビジョンナンバー指定時のフォルダ名称</param>
        /// <param name="strTargetFolderName">リポジトリリビジョンナンバー指定時のフォルダ名称</param>
        /// <param name="lstSVNDiffSummary">SVNDiffのパスなどの情報</param>
        /// <param name="uiReturnCode">リザルトコード</param>
        /// <returns>成功=True, 失敗=Flase</returns>
        public bool GetSVNVerifyResult(long lSourceRev, long lTargetRev, out string strSourceFolderName, out string strTargetFolderName, out List<ObjectLogInfo> lstSVNDiffSummary, out uint uiReturnCode)
        {
            strSourceFolderName = string.Empty;
            strTargetFolderName = string.Empty;
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            lstSVNDiffSummary = new List<ObjectLogInfo>();

            try
            {

                if (null == client)
                {
                    // The result of client creation is not checked here. If the client stays null,
                    // the first log request throws, and the catch reports a network error.
                    CreateSVNClient(out uiReturnCode);
                }

                // 指定リビジョンナンバーからフォルダ名称を取得
                if (!GetVerifyFolderName(lSourceRev, out strSourceFolderName, out uiReturnCode))
                {
                    // Each revision's folder name is the top-level folder of the first changed
                    // path of that revision. A failure returns the code set by
                    // GetVerifyFolderName.
                    return false;
                }
                if (!GetVerifyFolderName(lTargetRev, out strTargetFolderName, out uiReturnCode))
                {
                    return false;
                }

                // The first diff compares the two top-level folders as a whole.
                string strSourceTargetPath = strSourceFolderName;
                string strTargetTargetPath = strTargetFolderName;

                //　フォルダの比較結果を取得する
                if (!GetSVNDiffSummary(strSourceTargetPath, strTargetTargetPath, lSourceRev, lTargetRev, ref lstSVNDiffSummary, out uiReturnCode))
                {
                    return false;
                }

                // フォルダ名＋##のフォルダ名を作成
                string strSrcMISCFolderName = strSourceFolderName + "##";
                string strTargetMISCFolderName = strTargetFolderName + "##";

                //旧リビジョン、新リビジョンのフォルダ名称が同じか判定
                if (strSourceFolderName != strTargetFolderName)
                {
                    // 両リビジョンに##フォルダがある場合は、##フォルダ同士の差分比較を行う
                    if (lstSVNDiffSummary.Any(i => i.Path.Contains(strSrcMISCFolderName)))
                    {
                        // When the two folder names differ and the diff lists items under both
                        // '<source>##' and '<target>##', those items are removed and replaced by a
                        // direct diff of the two '##' folders. For example, 'W1\W1##' is compared
                        // with 'W2\W2##'.
                        if (lstSVNDiffSummary.Any(i => i.Path.Contains(strTargetMISCFolderName)))
                        {
                            // 旧リビジョンと新リビジョンの##フォルダ配下のファイルを一覧から削除
                            List<ObjectLogInfo> lstExrationFile = lstSVNDiffSummary.Where(i => i.Path.Contains(strSrcMISCFolderName) || i.Path.Contains(strTargetMISCFolderName)).ToList();
                            foreach (ObjectLogInfo iRemoveFile in lstExrationFile)
                            {
                                lstSVNDiffSummary.Remove(iRemoveFile);
                            }

                            // 比較準備
                            strSourceTargetPath = Path.Combine(strSourceFolderName, strSrcMISCFolderName);
                            strTargetTargetPath = Path.Combine(strTargetFolderName, strTargetMISCFolderName);

                            // フォルダの差分比較を実行
                            if (!GetSVNDiffSummary(strSourceTargetPath, strTargetTargetPath, lSourceRev, lTargetRev, ref lstSVNDiffSummary, out uiReturnCode))
                            {
                                return false;
                            }
                        }
                    }
                }

                for (int i = 0; i < lstSVNDiffSummary.Count; i++)
                {
                    // Every entry gets the same FileChangePath list, holding the paths of all
                    // entries in the summary.
                    lstSVNDiffSummary[i].FileChangePath = lstSVNDiffSummary.Select(a => a.Path.ToString()).ToList();
                }
            }
            catch
            {
                // Any exception here is reported as a network error, including ones from path
                // handling or a missing client.
                uiReturnCode = RESULTCODE_ERROR_NETWORK;
                return false;
            }

            return true;
        }

        /// <summary>SvnのDiff情報を取得</summary>
        /// <param name="strSrcPath">Diffソース側のパス</param>
        /// <param name="strTargetPath">Diff対象側のパス</param>
        /// <param name="lSrcRev">Diffソースのリビジョン</param>
        /// <param name="lTargetRev">Diff対象のリビジョン</param>
        /// <param name="lstSVNDiffSummary">SVNDiffのパスなどの情報</param>
        /// <param name="uiReturnCode">リザルトコード</param>
        /// <returns>成功=True, 失敗=Flase</returns>
        private bool GetSVNDiffSummary(string strSrcPath, string strTargetPath, long lSrcRev, long lTargetRev, ref List<ObjectLogInfo> lstSVNDiffSummary, out uint uiReturnCode)
        {
            SvnUriTarget srcpath;
            SvnUriTarget destpath;

            Collection<SvnDiffSummaryEventArgs> diffSummary = new Collection<SvnDiffSummaryEventArgs>();

            uiReturnCode = RESULTCODE_SUCCESS_OK;

            // パスのエスケープ
            var strsrcPath = ConvertURLEscape(strSrcPath);
            var strtargetPath = ConvertURLEscape(strTargetPath);

            // Both sides are repository URLs at explicit revisions, so no working copy is
            // involved.
            srcpath = new SvnUriTarget(Path.Combine(GetSVNRepository(), strsrcPath), new SvnRevision(lSrcRev));
            destpath = new SvnUriTarget(Path.Combine(GetSVNRepository(), strtargetPath), new SvnRevision(lTargetRev));

            // 差分の概略を取得
            if (!client.GetDiffSummary(srcpath, destpath, out diffSummary))
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            // 取得した値を格納
            foreach (SvnDiffSummaryEventArgs svnDiffSummaryEve in diffSummary)
            {
                ObjectLogInfo svnDiffObj = new ObjectLogInfo();

                // SVN差分構成を取得
                svnDiffObj.Action = GetDiffItemAction(svnDiffSummaryEve.DiffKind);

                // 削除されたパスの場合、比較元のパスを格納する
                if (SvnDiffKind.Deleted == svnDiffSummaryEve.DiffKind)
                {
                    // Deleted items exist only on the source side, so their path is built under
                    // the source folder; added and modified items go under the target folder.
                    // Example: '/W2/sub/f'.
                    svnDiffObj.Path = "/" + strSrcPath.Replace("\\", "/") + "/" + svnDiffSummaryEve.Path;
                }
                else
                {
                    svnDiffObj.Path = "/" + strTargetPath.Replace("\\", "/") + "/" + svnDiffSummaryEve.Path;
                }

                // 取得した値を返却用リストに追加
                lstSVNDiffSummary.Add(svnDiffObj);
            }

            return true;
        }

        /// <summary>指定したリビジョンからフォルダ名称を取得する</summary>
        /// <param name="lRev">リビジョンナンバー</param>
        /// <param name="strFolderName">取得したフォルダ名称</param>
        /// <param name="uiReturnCode">リザルトコード</param>
        /// <returns>成功=True, 失敗=Flase</returns>
        private bool GetVerifyFolderName(long lRev, out string strFolderName, out uint uiReturnCode)
        {
            Collection<SvnLogEventArgs> svnLogs = new Collection<SvnLogEventArgs>();

            strFolderName = string.Empty;
            uiReturnCode = RESULTCODE_SUCCESS_OK;

            // 指定リビジョンのログを取得
            if (!client.GetLog(new Uri(GetSVNRepository()), new SvnLogArgs(new SvnRevisionRange(lRev, lRev)), out svnLogs))
            {
                uiReturnCode = RESULTCODE_ERROR_SYSTEM;
                return false;
            }

            // 削除以外の操作がない場合は不正
            if (!svnLogs.Any(i => i.ChangedPaths.Any(k => k.Action != SvnChangeAction.Delete)))
            {
                // A revision that only deleted items has no folder to name and fails with
                // RESULTCODE_ERROR_FOLDER_VERIFY.
                uiReturnCode = RESULTCODE_ERROR_FOLDER_VERIFY;
                return false;
            }

            // 指定リビジョンからWC名称を取得
            strFolderName = GetFolderNameStr(svnLogs.First().ChangedPaths.FirstOrDefault(i => i.NodeKind == SvnNodeKind.File || i.NodeKind == SvnNodeKind.Directory).Path);

            // The name comes from the first file or directory changed in the first log entry of
            // that revision, passed through GetFolderNameStr.
            return true;
        }

        /// <summary>SvnDiffの構成ステータスの文字列表現を取得</summary>
        /// <param name="svnDiffKind">Diff構成</param>
        /// <returns>Diff構成文字列表現</returns>
        private string GetDiffItemAction(SvnDiffKind svnDiffKind)
        {
            // Uses the SVN_ACTION_* strings rather than the SVN_MANAGEMENT_ACTION_* strings used
            // by the log methods. Any other diff kind gives an empty string.
            string action = string.Empty;

            switch (svnDiffKind)
            {
                case SvnDiffKind.Added:
                    action = SVN_ACTION_ADD;
                    break;
                case SvnDiffKind.Modified:
                    action = SVN_ACTION_MODIFY;
                    break;
                case SvnDiffKind.Deleted:
                    action = SVN_ACTION_DELETE;
                    break;
                default:
                    action = string.Empty;
                    break;
            }

            return action;
        }

        /// <summary> フォルダパスからフォルダ名称の文字列を取得 </summary>
        private string GetFolderNameStr(string strPath)
        {
            // Example: '/W/sub/f' becomes '/W/sub/f/', and GetDirectoryName returns '\W\sub\f'.
            // With the leading '\' trimmed, that gives 'W\sub\f', and the part before the first
            // '\' is 'W'. A single-segment path such as '/W' gives 'W'.
            string strFolderName = string.Empty;

            // 指定リビジョンのフォルダパスからフォルダ名取得
            strFolderName = Path.GetDirectoryName(strPath + "/").Replace('/', '\\').TrimStart('\\');

            // '\'の前がフォルダ名
            if (strFolderName.Contains("\\"))
            {
                strFolderName = strFolderName.Substring(0, strFolderName.IndexOf("\\", 0));
            }

            return strFolderName;
        }

        #endregion

        /// <summary>指定フォルダ以下のローカルの変更をパスのみ取得する</summary>
        /// <param name="strFilePath">作業エリアのパス</param>
        /// <param name="deletePathList">削除されたローカルデータパスリスト</param>
        /// <param name="addPathList">追加した新規ローカルデータパスリスト</param>
        /// <param name="editPathList">編集したローカルデータパスリスト</param>
        public void GetLocalChangePath(string strFilePath, out List<string> deletePathList, out List<string> addPathList, out List<string> editPathList, bool bIncludeAdded = false)
        {
            uint uiResultCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;

            deletePathList = new List<string>();
            addPathList = new List<string>();
            editPathList = new List<string>();
            Collection<SvnStatusEventArgs> statusList = new Collection<SvnStatusEventArgs>();

            // clean up用パスが存在する場合、clean upする
            bResult = TryCleanUp(out uiResultCode);
            // Returns with empty lists on any problem: a pending clean-up, a non-success code, or
            // a failed client creation. No code is reported to the caller.
            if (!bResult || RESULTCODE_SUCCESS_OK != uiResultCode) { return; }

            if (null == client)
            {
                bResult = CreateSVNClient(out uiResultCode);
            }
            if (!bResult || RESULTCODE_SUCCESS_OK != uiResultCode) { return; }

            // ローカルデータの変更種別取得用のステータス
            bResult = client.GetStatus(strFilePath, out statusList);
            // GetStatus here is outside any try, so an SvnException from it reaches the caller.
            // Entries are classified only when strFilePath is a directory; for a file path the
            // lists stay empty.
            if (bResult && 0 < statusList.Count)
            {
                if (Directory.Exists(strFilePath))
                {
                    // Missing items go to deletePathList. Unversioned items, and scheduled
                    // additions when bIncludeAdded is set, go to addPathList. Modified items go to
                    // editPathList. Other statuses, such as Deleted or Conflicted, are not listed.
                    for (int iStatusIndex = 0; iStatusIndex < statusList.Count; iStatusIndex++)
                    {
                        // 削除されたローカルデータ一覧にパス格納
                        if (SvnStatus.Missing == statusList[iStatusIndex].LocalContentStatus)
                        {
                            deletePathList.Add(statusList[iStatusIndex].FullPath);
                        }
                        // 追加されたローカルデータ
                        else if (statusList[iStatusIndex].LocalContentStatus == SvnStatus.NotVersioned ||
                                 (bIncludeAdded && SvnStatus.Added == statusList[iStatusIndex].LocalContentStatus))
                        {
                            addPathList.Add(statusList[iStatusIndex].FullPath);
                        }
                        // 変更されたローカルデータ一覧にパス格納
                        else if (SvnStatus.Modified == statusList[iStatusIndex].LocalContentStatus)
                        {
                            editPathList.Add(statusList[iStatusIndex].FullPath);
                        }
                    }
                }
            }
        }

        /// <summary>Relocate(URL変更)</summary>
        public void Relocate(string strWorkAreaPath, string strUrl)
        {
            uint uiResultCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;

            try
            {
                // 現在確立している接続ではなく
                if (null == client)
                {
                    //新規に接続を確立する
                    bResult = CreateSVNClient(out uiResultCode);
                }
                if (!bResult || RESULTCODE_SUCCESS_OK != uiResultCode)
                {
                    return;
                }

                Uri newUrl = new Uri(strUrl);
                Uri newUri = new Uri(strUrl.Insert(strUrl.IndexOf(SVN_URL_SYMBOL), SVN_URL_S));

                // Relocate rewrites the working copy's repository URL from newUrl to newUri. Every
                // failure, including the one from a URL without ':', is swallowed, and the caller
                // gets no result.
                client.Relocate(strWorkAreaPath, newUrl, newUri);

            }
            catch
            {
            }
        }

        /// <summary>SSL証明</summary>
        public void Authentication_SslServerTrustHandlers(object sender, SvnSslServerTrustEventArgs e)
        {
            // 既定の検証で失敗した証明書は受け入れない
            e.AcceptedFailures = SvnCertificateTrustFailures.None;
            // No certificate failure is accepted and the decision is not saved. A certificate that
            // failed the default checks is therefore rejected.
            e.Save = false;
        }

        /// <summary>ターゲットのリポジトリを取得</summary>
        public void GetRepositoryUrl(string strWorkAreaPath, out string strUrl)
        {
            uint uiResultCode = RESULTCODE_SUCCESS_OK;
            bool bResult = true;
            strUrl = string.Empty;

            // 現在確立している接続ではなく
            if (null == client)
            {
                //新規に接続を確立する
                bResult = CreateSVNClient(out uiResultCode);
            }
            if (!bResult || RESULTCODE_SUCCESS_OK != uiResultCode)
            {
                return;
            }

            // strUrl stays empty when no client can be created or when strWorkAreaPath is not
            // inside a working copy. Otherwise it is the repository root URL, not the URL of the
            // folder itself.
            Uri wcRoot = null;
            wcRoot = client.GetRepositoryRoot(strWorkAreaPath);
            if (null != wcRoot)
            {
                strUrl = wcRoot.ToString();
            }
        }
    }
}
