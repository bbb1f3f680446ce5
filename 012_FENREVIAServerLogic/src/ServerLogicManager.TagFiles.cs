/*
 * Runs database queries for object folders, outlines and counts, each through a repository on a
 * connection from a new DBServiceManager after CheckDBConnection succeeds, runs migrations version
 * by version, and updates or analyses tag file contents passed in as byte arrays. The tag methods
 * write each array to one fixed-name file in a freshly made, uniquely named temp directory,
 * process it, read it back when updated bytes are needed, and remove the directory in a finally
 * block. Analysis starts from the caller's definition and lets the file's TAG1 and then TAG2
 * sections override fields. m_uiPostgrePort and m_uiRepositoryID choose the database for every
 * connection.
 */
namespace FENREVIAServerLogic
{
    #region install
    using MiroMex;
    using MiroMex.DataModel;
    using IQAPDBService;
    using IQAPDBService.DataModel;
    using IQAPDBService.Migrations;
    using IQAPDBService.Repository;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using TagParserCliDll;
    #endregion

    public partial class ServerLogicManager : IDisposable
    {
        /// <summary>
        /// フォルダ名一致オブジェクトの取得処理
        /// </summary>
        /// <param name="folderName">オブジェクト名</param>
        /// <param name="matchFolderNames">一致するオブジェクトフォルダ名</param>
        /// <returns>結果コード</returns>
        public uint GetMatchForwardFolderNames(string folderName, out List<string> matchFolderNames)
        {
            uint uiRetCode = (uint)EnReturnCode.RETURN_SUCCESS;              // 戻り値のコード(成功)

            // The list is created before any database work, so callers get a non-null empty list
            // when the connection check fails. On success it is replaced by the list the
            // repository hands back.
            matchFolderNames = new List<string>();

            try
            {
                // サービスマネージャへアクセスし、DB接続に問題が無いかを確認する
                DBServiceManager DBServiceManagerObj = new DBServiceManager();
                // A fresh DBServiceManager is made on each call. When the check fails, uiRetCode
                // already holds the check's own failure code through the out parameter, and that
                // code is returned unchanged.
                if (!DBServiceManagerObj.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out uiRetCode, uint.MaxValue))
                {
                    return uiRetCode;
                }

                // DBリポジトリにアクセスし、オブジェクトフォルダ名が一致するオブジェクト情報を取得する
                using (ObjectModelRepository ObjectModelRepositoryObj = new ObjectModelRepository(DBServiceManagerObj.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue)))
                {
                    // The repository's code becomes the method's result. The using block disposes
                    // the repository before the code is returned.
                    uiRetCode = ObjectModelRepositoryObj.GetMatchForwardFolderNames(folderName, out matchFolderNames);
                }
            }
            catch
            {
                // Any exception from the check, the connection or the query is reported as the
                // PostgreSQL exception code, not as an unexpected error.
                return ((uint)EnReturnCode.RETURN_ERROR_POSTGRE_SQL_EXCEPTION);
            }

            return uiRetCode;
        }

        /// <summary>
        /// オブジェクト名存在確認処理
        /// </summary>
        /// <param name="folderName">オブジェクト名</param>
        /// <returns>結果コード</returns>
        public uint IsFolderNameExisted(string folderName, out bool isExisted)
        {
            uint uiRetCode = (uint)EnReturnCode.RETURN_SUCCESS;              // 戻り値のコード(成功)

            // isExisted stays false on every early-return path and on an exception. A caller must
            // read the returned code before trusting a false.
            isExisted = false;

            try
            {
                // サービスマネージャへアクセスし、DB接続に問題が無いかを確認する
                DBServiceManager DBServiceManagerObj = new DBServiceManager();
                if (!DBServiceManagerObj.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out uiRetCode, uint.MaxValue))
                {
                    return uiRetCode;
                }

                // DBリポジトリにアクセスし、オブジェクトフォルダ名が一致するオブジェクト情報を取得する
                using (ObjectModelRepository ObjectModelRepositoryObj = new ObjectModelRepository(DBServiceManagerObj.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue)))
                {
                    // This is the same check-then-query pattern as GetMatchForwardFolderNames; the
                    // repository sets both isExisted and the returned code.
                    uiRetCode = ObjectModelRepositoryObj.IsFolderNameExisted(folderName, out isExisted);
                }
            }
            catch
            {
                return ((uint)EnReturnCode.RETURN_ERROR_POSTGRE_SQL_EXCEPTION);
            }

            return uiRetCode;
        }

        /// <summary>
        /// IDリストに該当する情報を部品表から取得する処理
        /// </summary>
        /// <param name="ObjectIDList">オブジェクトIDリスト</param>
        /// <param name="objectDetailList">オブジェクト詳細情報リストパラメータ</param>
        /// <param name="delObjFlg">削除済オブジェクトを取得するかどうか</param>
        /// <returns>結果コード</returns>
        public bool GetObjectParentOutline(List<long> ObjectIDList, out List<ObjectDetail> objectDetailList, bool delObjFlg, out uint returnCode)
        {
            returnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            bool isSuccess = false;
            // The result list starts empty. When ObjectIDList is empty the loops do nothing and
            // the method returns true with this empty list.
            objectDetailList = new List<ObjectDetail>();

            try
            {
                // サービスマネージャへアクセスし、DB接続に問題が無いかを確認する
                DBServiceManager DBServiceManagerObj = new DBServiceManager();
                // returnCode is set by the check itself, so a false here ends the method carrying
                // the check's code.
                isSuccess = DBServiceManagerObj.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out returnCode, uint.MaxValue);
                if (!isSuccess)
                {
                    return false;
                }

                // DBリポジトリにアクセスし、オブジェクト概要情報を取得する
                using (ObjectOutlineModelRepository ObjectOutlineModelRepositoryObj = new ObjectOutlineModelRepository(DBServiceManagerObj.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue)))
                {
                    // 検索用オブジェクトID配列より、取得したIDリストを作成
                    List<ObjectOutlineModel> rootFolderList = new List<ObjectOutlineModel>();

                    // Each requested ID is walked up to its top folder. The first ID whose walk
                    // fails stops the whole call, and returnCode then holds what GetParentObject
                    // left in it. A null ObjectIDList throws here and ends in the catch with
                    // RETURN_ERROR_UNEXPECTED.
                    foreach (long targetId in ObjectIDList)
                    {
                        ObjectOutlineModel rootFolder;
                        isSuccess = GetParentObject(ObjectOutlineModelRepositoryObj, targetId, out rootFolder, out returnCode);
                        if (!isSuccess) { return false; }

                        rootFolderList.Add(rootFolder);
                    }

                    // When deleted objects are not wanted, roots marked DelFlg 1 are dropped, so a
                    // requested ID under such a top folder contributes nothing. Other DelFlg
                    // values are kept.
                    if (delObjFlg == false)
                    {
                        rootFolderList = rootFolderList.Where(e => !(e.DelFlg == 1)).ToList();
                    }

                    // Distinct collapses roots that compare equal under ObjectOutlineModel's
                    // equality, so several IDs that lead to equal roots produce one entry. Each
                    // remaining root is converted, then its children are filled in by
                    // GetChildObjectOutline with the same delObjFlg.
                    foreach (var item in rootFolderList.Distinct())
                    {
                        ObjectDetail objectDetail;
                        isSuccess = ConvertObjectOutlineModelToObjectOutline(item, out objectDetail, out returnCode);
                        if (!isSuccess) { return false; }

                        isSuccess = GetChildObjectOutline(objectDetail, delObjFlg, 2, ObjectOutlineModelRepositoryObj, out returnCode);
                        if (!isSuccess) { return false; }

                        // A detail is added only after conversion and child lookup both succeed.
                        // On any failure the partly filled list is returned together with false.
                        objectDetailList.Add(objectDetail);
                    }
                    isSuccess = true;
                }
            }
            catch
            {
                // Exceptions from the connection, the lookups or the conversion all map to
                // RETURN_ERROR_UNEXPECTED here, unlike the PostgreSQL code used by the folder-name
                // methods.
                returnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// 指定したオブジェクト階層の最上位フォルダ情報またはforbidをループで取得
        /// </summary>
        private bool GetParentObject(ObjectOutlineModelRepository repo, long targetId, out ObjectOutlineModel rootFolder, out uint returnCode)
        {
            returnCode = 0;
            rootFolder = null;
            bool isSuccess = false;

            long matchId = targetId;
            // The loop walks upward from targetId through ParentObjectID for at most four lookups,
            // and a ParentObjectID of 0 marks the top. Example: 30 has parent 20, 20 has parent 10
            // and 10 has parent 0, so the third lookup returns object 10 as rootFolder. If four
            // lookups pass without reaching 0, the loop ends with isSuccess false, rootFolder null
            // and returnCode as the last FindById left it.
            for (int i = 0; i < 4; i++)
            {
                ObjectOutlineModel matchObject;
                bool repostSuccess = repo.FindById(matchId, out matchObject, out returnCode);
                // A failed lookup returns at once; returnCode holds the repository's code and
                // rootFolder stays null.
                if (!repostSuccess)
                {
                    return false;
                }

                // The target itself counts as the root when its own ParentObjectID is already 0.
                if (0 == matchObject.ParentObjectID)
                {
                    rootFolder = matchObject;
                    isSuccess = true;
                    break;
                }

                matchId = matchObject.ParentObjectID;
            }

            return isSuccess;
        }

        /// <summary>
        /// 登録可能な全体のオブジェクト数を超えているかのチェック
        /// </summary>
        /// <param name="addObjectCount">追加予定のオブジェクト数</param>
        /// <param name="isOverCount">引数とオブジェクト数を足して、10000を超えたか</param>
        public bool IsOverTotalObjectCount(int addObjectCount, out bool isOverCount, out uint resultCode)
        {
            DBServiceManager DBServiceManagerObj = new DBServiceManager();
            // The connection check runs before the try, so the catch below does not cover it. A
            // false check returns with resultCode from the check and isOverCount false.
            bool bSuccess = DBServiceManagerObj.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out resultCode, uint.MaxValue);
            if (!bSuccess)
            {
                isOverCount = false;
                return false;
            }

            try
            {
                int registeredCount;
                using (ObjectOutlineModelRepository ObjectOutlineModelRepositoryObj = new ObjectOutlineModelRepository(DBServiceManagerObj.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue)))
                {
                    // The count query's own code goes into resultCode. The repository is disposed
                    // before registeredCount is examined.
                    bSuccess = ObjectOutlineModelRepositoryObj.GetObjectCount(out registeredCount, out resultCode);
                }

                if (!bSuccess)
                {
                    isOverCount = false;
                    return false;
                }

                // The limit is strict. With 9,990 registered, adding 10 gives 10,000, which is not
                // over, while adding 11 gives 10,001, which is over.
                isOverCount = (registeredCount + addObjectCount) > 10000L;

                return true;
            }
            catch
            {
                // Any exception after the check reports the PostgreSQL exception code, with
                // isOverCount false.
                isOverCount = false;
                resultCode = (uint)EnReturnCode.RETURN_ERROR_POSTGRE_SQL_EXCEPTION;
                return false;
            }
        }

        /// <summary>
        /// マイグレーション処理の実行
        /// </summary>
        public uint MigrateDB()
        {
            // One migrator is built for the configured port and repository and reused for each
            // target in m_migrateVersions, in the collection's order. If every target returns a
            // continue code, or the collection is empty, the method falls through to
            // RETURN_ERROR_MIGRATION_NOT_EXECUTED.
            MAPDBMigrator migrator = new MAPDBMigrator(m_uiPostgrePort, m_uiRepositoryID);

            // マイグレーションのターゲットは1バージョンずつ
            foreach (MAPDBMigrator.EnMigrationTargets item in m_migrateVersions)
            {
                // マイグレーションの実行
                uint result = migrator.MigrateDB(item);

                // DBがマイグレーションターゲットのバージョンと異なる場合は正常系として扱うため次のバージョンのマイグレーションに進む
                if (m_migrateContinueCodes.Any(x => x == result))
                {
                    continue;
                }
                // 正常系でない場合は戻り値返却
                else
                {
                    // The first code outside m_migrateContinueCodes ends the loop and is returned
                    // as is, whether it reports a finished migration or a failure, and later
                    // targets are not tried. Example: with targets A, B and C, if A returns a
                    // continue code and B returns anything else, B's code is returned and C never
                    // runs.
                    return result;
                }
            }

            // 全バージョンを走査できたのにマイグレーションが行われなかったので
            // 継続コードを返していると想定できるが、外側では処理無しに相当するため予期しない値を返しているとみなす
            return (uint)EnReturnCode.RETURN_ERROR_MIGRATION_NOT_EXECUTED;
        }

        /// <summary>
        /// タグファイル更新処理（カテゴリ更新時に使用）
        /// </summary>
        public bool UpdateTagFileCategory(byte[] byTagData, ObjectDetail objDetail, string strLanguage,
                                          out byte[] byUpdateTagData, out uint uiReturnCode )
        {
            uiReturnCode   = (uint)EnReturnCode.RETURN_SUCCESS;
            byUpdateTagData = null;
            bool             bRet             = true;
            bool             bIsDirectoryExists = false;
            string           strFullPath      = string.Empty;

            // Null inputs and an empty byte array are rejected before any file work, and
            // byUpdateTagData then stays null.
            if (byTagData == null || objDetail == null || byTagData.Count() == 0)
            {
                uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_TAG_INPUT;
                return false;
            }

            try
            {
                string strTempDir   = Path.GetTempPath();
                string strDateTime  = string.Empty;

                // タグファイルを保持するためのディレクトリを新規作成
                do
                {
                    strDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                    // The directory name joins the temp path, a 14-digit local timestamp, an
                    // underscore and a 32-character GUID without hyphens. GetTempPath ends with a
                    // separator, so plain concatenation gives a valid path. The loop repeats only
                    // if that exact path already exists, which keeps the fixed file name below
                    // private to this call.
                    strFullPath = strTempDir + strDateTime + "_" + Guid.NewGuid().ToString("N");
                    bIsDirectoryExists = Directory.Exists(strFullPath);
                } while (bIsDirectoryExists);

                DirectoryInfo di = Directory.CreateDirectory(strFullPath);

                // タグファイル作成先のディレクトリがまだ存在しない場合は、エラー
                if (!di.Exists)
                {
                    uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                    return false;
                }

                // One fixed file name is enough because the directory belongs to this call alone.
                // The update below writes with revision EnRevision.RESERVED0.
                string strTagFilePath = Path.Combine(strFullPath, "temp.fenrevia");


                {
                    // byte配列からタグファイルを作成
                    CreateFile(strTagFilePath, byTagData);

                    // タグファイルを更新
                    if (!UpdateTagFileInfo(objDetail, strTagFilePath, strLanguage, (uint)EnRevision.RESERVED0, out uiReturnCode))
                    {
                        // On a failed update, uiReturnCode keeps the code UpdateTagFileInfo set
                        // and no bytes are read back, so byUpdateTagData stays null. The file is
                        // still deleted after this branch.
                        bRet = false;
                    }
                    else
                    {
                        // タグファイルをbyte配列化
                        CreateFileBytes(strTagFilePath, out byUpdateTagData);
                    }

                    // タグファイルを削除
                    DeleteFile(strTagFilePath);
                }
            }
            catch
            {
                // Exceptions from file creation, the update or the read-back all map to
                // RETURN_ERROR_UNEXPECTED, overwriting any earlier code.
                uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                bRet = false;
            }
            finally
            {
                // The finally block runs on every path, including the early return when the
                // directory is reported missing. The temp directory and anything left in it are
                // therefore removed. strFullPath is still empty if the exception came before the
                // first name was built.
                DeleteFolder(strFullPath);
            }

            return bRet;
        }

        /// <summary>
        /// タグファイル更新処理（DB更新時に使用）
        /// </summary>
        public bool UpdateTagFiles(List<byte[]> byTagDataList, List<ObjectDetail> objDetailList, out List<byte[]> byUpdateTagDataList, out ReturnInfo retInfo)
        {
            retInfo = new ReturnInfo();
            byUpdateTagDataList = new List<byte[]>();
            bool bRet = true;
            bool bIsDirectoryExists = false;
            string strFullPath = string.Empty;

            // The inputs must be non-null lists of equal, non-zero length, and entries are paired
            // by index. Unlike the single-file method, a zero-length entry is not rejected here;
            // only a null entry is, inside the loop.
            if (byTagDataList == null || objDetailList == null || byTagDataList.Count() != objDetailList.Count() || objDetailList.Count() == 0)
            {
                retInfo.uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_TAG_INPUT;
                return false;
            }

            try
            {
                string strTempDir = Path.GetTempPath();
                string strDateTime = string.Empty;

                // タグファイルを保持するためのディレクトリを新規作成
                do
                {
                    strDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                    strFullPath = strTempDir + strDateTime + "_" + Guid.NewGuid().ToString("N");
                    bIsDirectoryExists = Directory.Exists(strFullPath);
                } while (bIsDirectoryExists);

                DirectoryInfo di = Directory.CreateDirectory(strFullPath);

                // タグファイル作成先のディレクトリがまだ存在しない場合は、エラー
                if (!di.Exists)
                {
                    retInfo.uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                    return false;
                }

                // The same file path is reused for every object. Each iteration writes, updates,
                // reads back and deletes the file before the next one starts.
                string strTagFilePath = Path.Combine(strFullPath, "temp.fenrevia");

                // 指定されたオブジェクト分処理を繰り返す
                for (int i = 0; i < objDetailList.Count(); i++)
                {
                    // byte配列からタグファイルを作成
                    if (byTagDataList[i] == null)
                    {
                        // A null entry stops the batch. byUpdateTagDataList keeps the outputs of
                        // the entries before it, so its count shows how far the batch got.
                        retInfo.uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_TAG_INPUT;
                        return false;
                    }
                    CreateFile(strTagFilePath, byTagDataList[i]); //  引数は左がファイルパスの文字列。

                    // タグファイルを更新
                    bRet = WriteTagFileInfo(objDetailList[i], strTagFilePath, out retInfo);
                    // retInfo is an out argument, so WriteTagFileInfo replaces the object created
                    // at the start. On success the caller sees the last entry's ReturnInfo; on
                    // failure it sees the failing entry's, and that entry's file is left for the
                    // finally block to remove.
                    if (!bRet)
                    {
                        return false;
                    }

                    // タグファイルをbyte配列化
                    byte[] byUpdateTagData;
                    CreateFileBytes(strTagFilePath, out byUpdateTagData);
                    // Updated bytes are appended in input order, so index i of the output matches
                    // index i of both input lists.
                    byUpdateTagDataList.Add(byUpdateTagData);

                    // タグファイルを削除
                    DeleteFile(strTagFilePath);
                }
            }
            catch
            {
                // The exception code is written into whichever ReturnInfo is current at that
                // point, which may be one returned by WriteTagFileInfo.
                retInfo.uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                bRet = false;
            }
            finally
            {
                // 一時ディレクトリごと削除
                DeleteFolder(strFullPath);
            }

            return bRet;
        }

        /// <summary>
        /// タグファイル解析処理
        /// </summary>
        public bool AnalyzeTagFiles(List<byte[]> byTagDataList, List<ObjectDetail> objDefList,
                                    out List<ObjectDetail> objDetailList, out List<ReturnInfo> retInfoList)
        {
            objDetailList = new List<ObjectDetail>();
            retInfoList   = new List<ReturnInfo>();

            bool bRet = true;
            bool bIsDirectoryExists = false;
            string strFullPath = string.Empty;  // タグファイルを保持するパス

            // Errors found before the loop are reported as one ReturnInfo in retInfoList, not as
            // the per-entry results the loop produces.
            if (byTagDataList == null || byTagDataList.Count == 0 || objDefList == null || objDefList.Count == 0
                || byTagDataList.Count != objDefList.Count)
            {
                retInfoList.Add(new ReturnInfo {uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_TAG_INPUT});
                return false;
            }

            // タグファイルのサイズが0の場合はエラーを返す
            foreach ( byte[] byTagData in byTagDataList )
            {
                // A single zero-length entry rejects the whole batch before any temp directory is
                // made.
                if ( byTagData.Count() == 0 )
                {
                    retInfoList.Add(new ReturnInfo { uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_TAG_INPUT });
                    return false;
                }
            }

            try
            {
                string strTempDir = Path.GetTempPath();
                string strDateTime = string.Empty;

                // タグファイルを保持するためのディレクトリを新規作成
                do
                {
                    strDateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                    strFullPath = strTempDir + strDateTime + "_" + Guid.NewGuid().ToString("N");
                    bIsDirectoryExists = Directory.Exists(strFullPath);
                } while (bIsDirectoryExists);

                DirectoryInfo di = Directory.CreateDirectory(strFullPath);

                // タグファイル作成先のディレクトリがまだ存在しない場合は、エラー
                if (!di.Exists)
                {
                    retInfoList.Add(new ReturnInfo { uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED });
                    return false;
                }

                // 指定されたオブジェクト分処理を繰り返す
                for (int i = 0; i < byTagDataList.Count(); i++)
                {
                    // A fresh ObjectDetail and ReturnInfo are made for each entry, and
                    // ReadTagFileInfo replaces both through its out parameters.
                    ObjectDetail clsAnalayzedObj = new ObjectDetail();
                    ReturnInfo   retInfo         = new ReturnInfo();

                    string strTagFilePath = Path.Combine(strFullPath, "temp.fenrevia");

                    // byte配列からタグファイルを作成
                    CreateFile(strTagFilePath, byTagDataList[i]);

                    // タグファイルを解析
                    bIsDirectoryExists = ReadTagFileInfo(strTagFilePath, objDefList[i], out clsAnalayzedObj, out retInfo);
                    // The analysis result is held in bIsDirectoryExists here. A failed entry only
                    // clears bRet: the loop carries on, and the entry's detail and ReturnInfo are
                    // still added, so both output lists keep one element per input at the same
                    // index. Example: three inputs where the second fails give three details,
                    // three ReturnInfos and a false result.
                    if (!bIsDirectoryExists)
                    {
                        bRet = false;
                    }
                    objDetailList.Add(clsAnalayzedObj);
                    retInfoList.Add(retInfo);

                    // タグファイルを削除
                    DeleteFile(strTagFilePath);
                }// end of for
            }
            catch
            {
                // Exceptions, including date or number text that DateTime.Parse or Convert.ToInt64
                // cannot read inside the tag readers, land here. The per-entry ReturnInfos are
                // replaced by one RETURN_ERROR_UNEXPECTED entry, while objDetailList keeps the
                // details already added, so the two lists no longer line up by index.
                retInfoList.Clear();
                retInfoList.Add(new ReturnInfo { uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED});
                bRet = false;
            }
            finally
            {
                // 一時ディレクトリごと削除
                DeleteFolder(strFullPath);
            }

            return bRet;
        }

        /// <summary>
        /// タグファイル情報取得
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected bool ReadTagFileInfo(string strTagFilePath, ObjectDetail objDef, out ObjectDetail clsObjDetail, out ReturnInfo retInfo)
        {
            // The result is built in two layers. First every field is copied from objDef; then
            // whatever the TAG1 and TAG2 parts of the file provide overwrites it, so fields absent
            // from the file keep the caller's definition.
            clsObjDetail = new ObjectDetail();

            bool bRet = false;

            // タグファイルの情報をデフォルト値で初期化
            SetDefaultTagInfo(objDef, ref clsObjDetail);

            retInfo = new ReturnInfo();
            bool bResult = true;

            // TAG読込オブジェクトの生成
            using (CTagParserCli_TagFileInfo clsTagFileInfo = new CTagParserCli_TagFileInfo())
            {
                // The file is read once for each tag kind. The two readers share one
                // CTagParserCli_TagFileInfo, which each fills through GetTagFileInfo only after a
                // successful Read.
                using (CTagParserCli_Read clsTagFileRead1 = new CTagParserCli_Read(strTagFilePath, "TAG1"))
                {
                    // 指定のタグファイルを読み込む
                    // --管理情報部、オブジェクト情報部、キャッシュ情報部（要求情報部のデータは取得しない）
                    uint uiRetCode = clsTagFileRead1.Read();
                    if (uiRetCode != (uint)EnReturnCode.RETURN_TAG_SUCCESS)
                    {
                        // RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION is tolerated: the TAG1 step is
                        // skipped and the defaults stay. Any other code ends the method with that
                        // code and the definition's object name.
                        if (uiRetCode != (uint)EnReturnCode.RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION)
                        {
                            retInfo.uiReturnCode = uiRetCode;
                            retInfo.strObjectName = objDef.ObjectName;
                            return false;
                        }
                    }
                    else
                    {
                        clsTagFileRead1.GetTagFileInfo(clsTagFileInfo);

                        // 管理情報部からレビジョンを取得（TAG1に該当）
                        bRet = GetTagFile1ManagementSection(clsTagFileInfo, ref clsObjDetail, ref retInfo);
                        // Management fields are read before object fields. A false from either
                        // helper ends the method with whatever the helper put in retInfo.
                        if (!bRet)
                        {
                            return false;
                        }

                        // オブジェクト情報部からレビジョン以外の情報を取得（TAG1に該当）
                        bRet = GetTagFile1ObjectSection(clsTagFileInfo, ref clsObjDetail, ref retInfo);
                        if (!bRet)
                        {
                            return false;
                        }
                    }
                }// end of using

                // TAG読込オブジェクトの生成
                using (CTagParserCli_Read clsTagFileRead2 = new CTagParserCli_Read(strTagFilePath, "TAG2"))
                {
                    // 指定のタグファイルを読み込む
                    // --管理情報部、オブジェクト情報部（TAG2なので、キャッシュ情報部は取得しない）
                    uint uiRetCode = clsTagFileRead2.Read();
                    // キャッシュ情報部は取得しないため、RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTIONが来る
                    if (uiRetCode != (uint)EnReturnCode.RETURN_TAG_SUCCESS)
                    {
                        // On a failure here, the reported name comes from clsObjDetail. It may
                        // already hold the name read from TAG1 rather than the one in objDef.
                        if (uiRetCode != (uint)EnReturnCode.RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION)
                        {
                            retInfo.uiReturnCode = uiRetCode;
                            retInfo.strObjectName = clsObjDetail.ObjectName;
                            return false;
                        }
                        else
                        {
                            // TAG1の要求情報部を取得しなくなった分、uiRetCodeがFILE_NOT_EXISTの場合でも、
                            // bResultを書き換えない形にする。
                            bResult = true;
                        }
                    }
                    else
                    {
                        // The TAG2 helpers run after TAG1, so any field they write replaces the
                        // value TAG1 set.
                        clsTagFileRead2.GetTagFileInfo(clsTagFileInfo);

                        // 管理情報部からレビジョンを取得（TAG2に該当）
                        bRet = GetTagFile2ManagementSection(clsTagFileInfo, ref clsObjDetail, ref retInfo);
                        if (!bRet)
                        {
                            return false;
                        }

                        // オブジェクト情報部からレビジョン以外の情報を取得（TAG2に該当）
                        bRet = GetTagFile2ObjectSection(clsTagFileInfo, ref clsObjDetail, ref retInfo);
                        if (!bRet)
                        {
                            return false;
                        }
                    }
                }// end of using
            }// end of using

            // bResult starts true and is only ever set to true, so reaching this line means
            // success. Every failure has already returned false.
            return (bResult);
        }

        #region " タグファイル解析処理 "

        /// <summary>
        /// タグファイルの情報をデフォルト値で初期化
        /// </summary>
        protected void SetDefaultTagInfo(ObjectDetail objDef, ref ObjectDetail clsObjDetail)
        {
            // The caller's definition is copied field by field. Collection properties such as
            // OutLine, URL, ImageNameList and UseTagDetail are assigned by reference, so
            // clsObjDetail shares them with objDef. The TAG1 readers assign new collections
            // instead of adding to these, which leaves objDef's collections unchanged.
            clsObjDetail.RegistratedDateTime = objDef.RegistratedDateTime;
            clsObjDetail.TagFileVersion = objDef.TagFileVersion;
            clsObjDetail.TagFileCreateDateTime = objDef.TagFileCreateDateTime;
            clsObjDetail.TagFileModifiedDateTime = objDef.TagFileModifiedDateTime;
            clsObjDetail.TagSpecVersion = objDef.TagSpecVersion;
            clsObjDetail.Language = objDef.Language;

            clsObjDetail.ObjectName = objDef.ObjectName;
            // ObjectType is copied from the definition. TAG1 later writes the file's object type
            // text to DisplayObjectType, not to ObjectType.
            clsObjDetail.ObjectType = objDef.ObjectType;
            clsObjDetail.ObjectSupportModel = objDef.ObjectSupportModel;
            clsObjDetail.ObjectVersion = objDef.ObjectVersion;
            clsObjDetail.ObjectCreatedDateTime = objDef.ObjectCreatedDateTime;
            clsObjDetail.ObjectModifiedDateTime = objDef.ObjectModifiedDateTime;
            clsObjDetail.ObjectFileName = objDef.ObjectFileName;
            clsObjDetail.ObjectFileSize = objDef.ObjectFileSize;
            clsObjDetail.Creator = objDef.Creator;
            clsObjDetail.OutLine = objDef.OutLine;
            clsObjDetail.URL = objDef.URL;
            clsObjDetail.ImageNameList = objDef.ImageNameList;
            clsObjDetail.Remarks = objDef.Remarks;

            clsObjDetail.UseTagDetail = objDef.UseTagDetail;
        }

        /// <summary>
        /// 管理情報部を取得
        /// </summary>
        protected bool GetTagFile1ManagementSection(CTagParserCli_TagFileInfo clsTagFileInfo, ref ObjectDetail clsObjDetail, ref ReturnInfo retInfo)
        {
            bool bRet = true;
            CTagParserCli_SectionInfo clsTagFileSectionInfo = null;

            // A missing file info or a missing ManagementSection counts as success, so the
            // defaults from SetDefaultTagInfo remain.
            if (clsTagFileInfo == null)
            {
                return true;
            }

            // セクションを取得
            clsTagFileSectionInfo = clsTagFileInfo.Get("ManagementSection");
            if (clsTagFileSectionInfo == null)
            {
                return true;
            }

            // 管理情報部内の項目を取得(TAG1に該当するデータ項目のみ取得)
            bRet = GetTagFile1ManagementInfoPart(clsTagFileSectionInfo, ref clsObjDetail, ref retInfo);

            return (bRet);
        }

        /// <summary>
        /// オブジェクト情報部を取得
        /// </summary>
        protected bool GetTagFile1ObjectSection(CTagParserCli_TagFileInfo clsTagFileInfo, ref ObjectDetail clsObjDetail, ref ReturnInfo retInfo)
        {
            CTagParserCli_SectionInfo clsTagFileSectionInfo = null;
            bool bRet = false;

            if (clsTagFileInfo == null)
            {
                return true;
            }

            // セクションを取得
            clsTagFileSectionInfo = clsTagFileInfo.Get("ObjectSection");
            if (clsTagFileSectionInfo == null)
            {
                return true;
            }

            // オブジェクト情報部内の項目を取得(１つ目のパートであるObjectInfomationを取得)
            bRet = GetTagFile1ObjectInfoPart(clsTagFileSectionInfo, ref clsObjDetail, ref retInfo);
            // The extra part is read only after the information part succeeds. The information
            // part returns true on every return path as written, so a false here comes from the
            // user-defined tag lookup.
            if (!bRet)
            {
                return false;
            }

            // オブジェクト情報部内の項目を取得(２つ目のパートであるObjectExtraInfomationを取得」
            bRet = GetTagFile1ObjectExtraInfoPart(clsTagFileSectionInfo, ref clsObjDetail, ref retInfo);

            return (bRet);
        }


        /// <summary>
        /// 管理情報部内の項目を取得(TAG1に該当するデータ項目のみ取得)
        /// </summary>
        protected bool GetTagFile1ManagementInfoPart(CTagParserCli_SectionInfo clsSectionInfo, ref ObjectDetail clsObjDetail, ref ReturnInfo retInfo)
        {
            bool bRetTagFileInfo = false;
            string strSt = string.Empty;
            string strSt2 = string.Empty;
            CTagParserCli_PartInfo clsTagFilePartInfo = null;
            uint uiResult;

            // Every GetTagFileItem call below reads item type 5 (data), as the other callers do.
            uiResult = 5;

            // A missing section or part leaves all management defaults in place and reports
            // success.
            if (clsSectionInfo == null)
            {
                return true;
            }

            // パートを取得
            clsTagFilePartInfo = clsSectionInfo.Get("ManagementInformation");
            if (clsTagFilePartInfo == null)
            {
                return true;
            }

            // 登録年月日を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "RegistratedDate", uiResult, out strSt);
            // Date and time are separate items. &= evaluates both reads and stays true only when
            // both exist, so the stored value changes only when both halves are found. The two
            // strings are joined with one space and parsed by DateTime.Parse under the current
            // culture; text it cannot parse throws up to the catch in AnalyzeTagFiles.
            bRetTagFileInfo &= GetTagFileItem(clsTagFilePartInfo, "RegistratedTime", uiResult, out strSt2);
            if (bRetTagFileInfo)
            {
                clsObjDetail.RegistratedDateTime = default(DateTime);
                clsObjDetail.RegistratedDateTime = DateTime.Parse(strSt + " " + strSt2);
            }

            // タグファイルバージョンを取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "TagFileVersion", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.TagFileVersion = strSt;
            }

            // タグファイル作成年月日を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "TagFileCreatedDate", uiResult, out strSt);
            bRetTagFileInfo &= GetTagFileItem(clsTagFilePartInfo, "TagFileCreatedTime", uiResult, out strSt2);
            if (bRetTagFileInfo)
            {
                clsObjDetail.TagFileCreateDateTime = default(DateTime);
                clsObjDetail.TagFileCreateDateTime = DateTime.Parse(strSt + " " + strSt2);
            }

            // タグファイル更新年月日を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "TagFileModifiedDate", uiResult, out strSt);
            bRetTagFileInfo &= GetTagFileItem(clsTagFilePartInfo, "TagFileModifiedTime", uiResult, out strSt2);
            if (bRetTagFileInfo)
            {
                clsObjDetail.TagFileModifiedDateTime = default(DateTime);
                clsObjDetail.TagFileModifiedDateTime = DateTime.Parse(strSt + " " + strSt2);
            }

            // TAG仕様バージョンを取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "TagSpecVersion", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.TagSpecVersion = strSt;
            }

            // 言語を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "Language", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.Language = strSt;
            }

            // The method always reports success: a missing item simply keeps its default, and
            // retInfo is never changed here.
            return true;
        }

        /// <summary>
        /// オブジェクト情報部内の項目を取得(レビジョン2～6で更新のあった項目を除いて取得する)
        /// </summary>
        protected bool GetTagFile1ObjectInfoPart(CTagParserCli_SectionInfo clsSectionInfo, ref ObjectDetail clsObjDetail, ref ReturnInfo retInfo)
        {
            bool bRetTagFileInfo = false;
            string strSt = string.Empty;
            string strSt2 = string.Empty;
            List<string> siList = new List<string>();
            CTagParserCli_PartInfo clsTagFilePartInfo = null;
            uint uiResult;

            // uiResult is the item type passed to GetTagFileItem, as in the management reader, not
            // a return code.
            uiResult = 5;

            // オブジェクト情報部が無いときは処理しない
            if (clsSectionInfo == null)
            {
                return true;
            }

            // パートを取得(レビジョン2～6でイベント情報部ディレクトリパート/更新履歴部番号パート属性の指定を行っていた為、
            // レビジョン1のタグの場合イベント情報部ディレクトリパートを指定する処理を行うと
            // データ項目が無いのでエラーになる。その為、ObjectInfomationパートのみ取得する）
            clsTagFilePartInfo = clsSectionInfo.Get("ObjectInformation");
            if (clsTagFilePartInfo == null)
            {
                return true;
            }

            // オブジェクト名を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectName", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.ObjectName = strSt;
            }

            // オブジェクトの種類を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectType", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                // The file's ObjectType text goes to DisplayObjectType, and ObjectType keeps the
                // definition's value.
                clsObjDetail.DisplayObjectType = strSt;
            }

            // オブジェクトの対応機種を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectSupportModel", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.ObjectSupportModel = strSt;
            }

            // オブジェクトのバージョンを取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectVersion", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.ObjectVersion = strSt;
            }

            // オブジェクトの作成年月日を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectCreatedDate", uiResult, out strSt);
            bRetTagFileInfo &= GetTagFileItem(clsTagFilePartInfo, "ObjectCreatedTime", uiResult, out strSt2);
            if (bRetTagFileInfo)
            {
                clsObjDetail.ObjectCreatedDateTime = default(DateTime);
                clsObjDetail.ObjectCreatedDateTime = DateTime.Parse(strSt + " " + strSt2);
            }
            // オブジェクトの更新年月日を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectModifiedDate", uiResult, out strSt);
            bRetTagFileInfo &= GetTagFileItem(clsTagFilePartInfo, "ObjectModifiedTime", uiResult, out strSt2);
            if (bRetTagFileInfo)
            {
                clsObjDetail.ObjectModifiedDateTime = default(DateTime);
                clsObjDetail.ObjectModifiedDateTime = DateTime.Parse(strSt + " " + strSt2);
            }

            // オブジェクトのファイル名を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectFileName", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.ObjectFileName = strSt;
            }

            // オブジェクトのファイルサイズを取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "ObjectFileSize", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                // Convert.ToInt64 throws on text that is not a whole number in the Int64 range,
                // and that exception propagates out of the tag reading.
                clsObjDetail.ObjectFileSize = Convert.ToInt64(strSt);
            }

            // 作成者管理名称を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "Creator", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.Creator = strSt;
            }

            // アウトラインを取得
            siList.Clear();
            // The list returned for the prefix Outline_ replaces OutLine only when it is
            // non-empty. A file without such items keeps the definition's outline.
            GetSeqElemDataInfo(clsTagFilePartInfo, "Outline_", out siList);
            if (0 < siList.Count)
            {
                clsObjDetail.OutLine = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (string s in siList)
                {
                    clsObjDetail.OutLine.Add(s);
                }
            }

            // URLを取得
            siList.Clear();
            // The same rule applies to URL_: an empty result keeps the definition's URL list.
            GetSeqElemDataInfo(clsTagFilePartInfo, "URL_", out siList);
            if (0 < siList.Count)
            {
                clsObjDetail.URL = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (string s in siList)
                {
                    clsObjDetail.URL.Add(s);
                }
            }

            // イメージ名を取得
            siList.Clear();
            // The same rule applies to Image_: an empty result keeps the definition's image name
            // list.
            GetSeqElemDataInfo(clsTagFilePartInfo, "Image_", out siList);
            if (0 < siList.Count)
            {
                clsObjDetail.ImageNameList = new System.Collections.ObjectModel.ObservableCollection<string>();
                foreach (string s in siList)
                {
                    clsObjDetail.ImageNameList.Add(s);
                }
            }

            // 備考を取得
            bRetTagFileInfo = GetTagFileItem(clsTagFilePartInfo, "Remarks", uiResult, out strSt);
            if (bRetTagFileInfo)
            {
                clsObjDetail.Remarks = strSt;
            }

            return true;
        }

        /// <summary>
        ///オブジェクト情報部の追加情報部から危険物、ユーザー定義タグ等の情報を抽出し、保存する。
        /// </summary>
        protected bool GetTagFile1ObjectExtraInfoPart(CTagParserCli_SectionInfo clsSectionInfo, ref ObjectDetail clsObjDetail, ref ReturnInfo retInfo)
        {
            bool bRetTagFileInfo = false;
            List<string> siList = new List<string>();
            CTagParserCli_PartInfo clsTagFilePartInfo = null;
            uint uiResult = (uint)EnReturnCode.RETURN_SUCCESS;

            // オブジェクト情報部が無いときは処理しない
            if (clsSectionInfo == null)
            {
                return true;
            }

            // パートを取得
            clsTagFilePartInfo = clsSectionInfo.Get("ObjectExtraInformation");
            // Without an ObjectExtraInformation part, the method returns before the reset below,
            // so UseTagDetail keeps the definition's value.
            if (clsTagFilePartInfo == null)
            {
                return true;
            }

            siList.Clear();

            // The strings returned for the UserDefinedTag_ prefix are matched against tag names.
            // Once this part exists, UseTagDetail is reset to empty, so a part with no such
            // entries clears any tags copied from the definition.
            GetSeqElemNameInfo(clsTagFilePartInfo, "UserDefinedTag_", out siList);

            // ユーザー定義タグの指定を行っていた場合はユーザー定義タグの情報を抜き出す
            clsObjDetail.UseTagDetail = new System.Collections.ObjectModel.ObservableCollection<UseTagDetail>();

            try
            {
                // ユーザー定義タグが指定された場合は、配列の中にデータが有る
                if ((siList != null) && (0 < siList.Count))
                {
                    // ユーザ定義タグの情報を取得のためにPostgreへ接続
                    DBServiceManager DBServiceManagerObj = new DBServiceManager();

                    // The database is opened only when there is at least one name to match. A
                    // failed check puts the check's code into retInfo.
                    if (!DBServiceManagerObj.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out uiResult, uint.MaxValue))
                    {
                        retInfo.uiReturnCode = uiResult;
                        return (false);
                    }

                    // オブジェクト情報部内の項目を取得
                    using (UserDefinedTagModelRepository UserDefinedTagModelRepositoryObj = new UserDefinedTagModelRepository(DBServiceManagerObj.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue)))
                    {
                        List<UserDefinedTagModel> TagList = null;
                        IEnumerable<UserDefinedTagModel> tagEnum = null;

                        // ユーザー定義タグ定義情報を取得(有効なユーザー定義タグのID、Nameが取得できる）
                        bRetTagFileInfo = UserDefinedTagModelRepositoryObj.FindActiveAll(out TagList, out uiResult);
                        // Names with no counterpart in the list FindActiveAll returns are skipped
                        // without error.
                        if (!bRetTagFileInfo)
                        {
                            retInfo.uiReturnCode = uiResult;
                            return false;
                        }

                        // オブジェクトに含まれるユーザー定義タグ指定より
                        foreach (string strData in siList)
                        {
                            // Matching is an exact, case-sensitive string comparison on TagName.
                            // When several tags share a name, the first one's TagID is used, and a
                            // name listed twice adds two entries.
                            tagEnum = TagList.Where(temp => temp.TagName == strData);

                            if (tagEnum != null && 0 < tagEnum.Count())
                            {
                                UseTagDetail stUseDetail = new UseTagDetail();
                                stUseDetail.TagID = tagEnum.First().TagID;
                                clsObjDetail.UseTagDetail.Add(stUseDetail);
                            }
                        }// end of foreach
                    }// end of using
                }// end of if
            }
            catch
            {
                // Exceptions from the connection or the lookup give RETURN_ERROR_UNEXPECTED.
                // UseTagDetail then holds whatever was added before the failure.
                retInfo.uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                return (false);
            }

            return true;
        }

        #region TAG2

        /// <summary>
        /// 管理情報部を取得
        /// </summary>
        protected bool GetTagFile2ManagementSection(CTagParserCli_TagFileInfo clsTagFileInfo, ref ObjectDetail clsObjDetail, ref ReturnInfo retInfo)
        {
            CTagParserCli_SectionInfo clsTagFileSectionInfo = null;
            bool bRet = false;

            // This follows the TAG1 pattern: no file info or no ManagementSection means nothing to
            // override and counts as success. Otherwise the part reader's result is returned.
            if (clsTagFileInfo == null)
            {
                return true;
            }

            // セクションを取得
            clsTagFileSectionInfo = clsTagFileInfo.Get("ManagementSection");
            if (clsTagFileSectionInfo == null)
            {
                return true;
            }

            // 管理情報部内の項目を取得
            bRet = GetTagFile2ManagementInfoPart(clsTagFileSectionInfo, ref clsObjDetail, ref retInfo);

            return (bRet);
        }
        #endregion
        #endregion

    }
}
