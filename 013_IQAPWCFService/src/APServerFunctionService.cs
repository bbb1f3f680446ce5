using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using FENREVIAServerLogic;
using IQAPDBService;
using MiroMex.DataModel;
using MiroMex.Utility;

namespace IQAPWCFService
{
    /// <summary>
    /// IAPServerFunctionの実装：各操作は指定リポジトリのServerLogicManagerの同じ目的の処理を呼ぶ。
    /// ポート・リポジトリはプログラムの設定ファイル（appSettings）から読む。
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class APServerFunctionService : IAPServerFunction
    {
        /// <summary>
        /// Read and parsed on every access. A missing or non-numeric PostgrePort setting throws
        /// inside whichever operation asked for a manager.
        /// </summary>
        private static uint PostgrePort
        {
            get { return uint.Parse(ConfigurationManager.AppSettings["PostgrePort"]); }
        }

        /// <summary>設定のリポジトリ（"ID=ラベル"を";"区切り）</summary>
        private static List<RepositoryLabel> Repositories
        {
            get
            {
                // Each entry must be exactly "ID=label" with a numeric ID. An empty entry, such as
                // one left by a trailing ';', fails uint.Parse. An entry with no '=' throws on
                // r[1], and text after a second '=' is dropped. The list is rebuilt on every
                // access, so callers never share it.
                return ConfigurationManager.AppSettings["Repositories"].Split(';').Select(r => r.Split('='))
                    .Select(r => new RepositoryLabel { RepositoryID = uint.Parse(r[0]), RepositoryName = r[1] }).ToList();
            }
        }

        /// <summary>
        /// Every operation gets its own manager and disposes it with using. With PerCall instances
        /// and Multiple concurrency, the only state this class shares between calls is
        /// IQAPWCFWindowsService.KeepAliveList.
        /// </summary>
        private static ServerLogicManager Logic(uint uiRepositoryID)
        {
            return new ServerLogicManager(PostgrePort, uiRepositoryID);
        }

        /// <summary>WCFサービスのポート番号</summary>
        public static uint GetMAPPort()
        {
            // A missing or non-numeric MAPPort setting throws here.
            return uint.Parse(ConfigurationManager.AppSettings["MAPPort"]);
        }

        /// <summary>
        /// 全リポジトリのDBを最新バージョンまでマイグレーションする（ServerLogicManager.MigrateDBは1回で1バージョン進むため、行うものが無くなるまで繰り返す）
        /// </summary>
        public static uint MigrateDB()
        {
            // The result stays NORMAL unless at least one migration step succeeds in some
            // repository. Example: repository 1 returns OK, OK, NOT_EXECUTED and repository 2
            // returns NOT_EXECUTED at once, so the result is UPDATE_V2, which has the same value
            // as RETURN_MIGRATION_OK. With no repositories configured, NORMAL is returned.
            uint uiResult = (uint)Def.RESULT_CD.NORMAL;
            foreach (var repository in Repositories)
            {
                // Declared outside the using block because it is checked after the manager is
                // disposed. The while condition always runs at least once, so it is assigned.
                uint uiRet;
                using (var logic = Logic(repository.RepositoryID))
                {
                    // Calls until anything other than RETURN_MIGRATION_OK comes back; that last
                    // code decides what happens next.
                    while ((uint)EnReturnCode.RETURN_MIGRATION_OK == (uiRet = logic.MigrateDB()))
                    {
                        uiResult = (uint)Def.RESULT_CD.UPDATE_V2;
                    }
                }
                // RETURN_ERROR_MIGRATION_NOT_EXECUTED means this repository is up to date. Any
                // other code stops the whole run and is returned as is. Later repositories are not
                // migrated, and steps already done in earlier ones stay applied.
                if ((uint)EnReturnCode.RETURN_ERROR_MIGRATION_NOT_EXECUTED != uiRet)
                {
                    return uiRet;
                }
            }
            return uiResult;
        }

        public bool CheckConnection(uint uiRepositoryID, int iFileMajorPart, int iFileMinorPart, out string strServerAppVersion, out uint uiReturnCode)
        {
            // Only Major and Minor take part in the check, and AssemblyVersion is 1.0.0.0. A
            // client file version 1.0.x.y passes, while 1.1 fails with VERSION_MISMATCH before the
            // database is touched.
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Set before the check so the client receives the server version on a mismatch as
            // well.
            strServerAppVersion = version.ToString();
            if (version.Major != iFileMajorPart || version.Minor != iFileMinorPart)
            {
                uiReturnCode = (uint)Def.RESULT_CD.VERSION_MISMATCH;
                return false;
            }
            return new DBServiceManager().CheckDBConnection(PostgrePort, uiRepositoryID, out uiReturnCode);
        }

        public bool SaveObjects(List<ObjectDetail> clsObjectList, long lParentID, uint uiRepositoryID, out long lNewRootOjbectID, out List<UserDefinedTag> objUserDefinedTagList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.SaveObjects(clsObjectList, lParentID, out lNewRootOjbectID, out objUserDefinedTagList, out uiReturnCode);
        }

        public bool SaveObject(ObjectDetail clsObject, bool bCheckCategory, uint uiRepositoryID, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.SaveObject(clsObject, bCheckCategory, out uiReturnCode);
        }

        public bool GetObjectSearchInfo(List<string> lstSearch, bool bDelObjFlg, bool bReadOnlyFolderFlg, uint uiRepositoryID, out List<ObjectDetail> lstObjectOutline, out List<string> lstObjectType, out List<UserDefinedTag> lstUserDefinedTag, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.SearchInfo(lstSearch, bDelObjFlg, bReadOnlyFolderFlg, out lstObjectOutline, out lstObjectType, out lstUserDefinedTag, out uiReturnCode);
        }

        public bool GetAllObjectOutline(bool bDelObjFlg, bool bReadOnlyFolderFlg, uint uiRepositoryID, out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetAllObjectOutline(bDelObjFlg, bReadOnlyFolderFlg, out objOutlineList, out userDefinedTagList, out uiReturnCode);
        }

        public bool GetAllObjectDetail(bool bDelObjFlg, bool bReadOnlyFolderFlg, uint uiRepositoryID, out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetAllObjectDetail(bDelObjFlg, bReadOnlyFolderFlg, out objOutlineList, out userDefinedTagList, out uiReturnCode);
        }

        public bool GetCategoryList(uint uiRepositoryID, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetCategoryList(out userDefinedTagList, out uiReturnCode);
        }

        public bool SaveCategory(ObjectOutline objectOutline, List<UserDefinedTag> userDefinedTagList, uint uiRepositoryID, out List<UserDefinedTag> userDefinedTagList_Updated, out ReturnInfo retInfo)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.SaveCategory(objectOutline, userDefinedTagList, out userDefinedTagList_Updated, out retInfo);
        }

        public bool AnalyzeTagFiles(List<byte[]> byTagDataList, List<ObjectDetail> objDefList, uint uiRepositoryID, out List<ObjectDetail> objDetailList, out List<ReturnInfo> retInfoList)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.AnalyzeTagFiles(byTagDataList, objDefList, out objDetailList, out retInfoList);
        }

        public bool GetObjectDetailsInfo(long lObjectID, bool bDelObjFlg, uint uiRepositoryID, out ObjectDetail objDetail, out List<UserDefinedTag> objUserDefinedTagList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetObjectDetailsInfo(lObjectID, bDelObjFlg, out objDetail, out objUserDefinedTagList, out uiReturnCode);
        }

        public bool GetObjectDetailInfo(long lObjectID, uint uiRepositoryID, out ObjectDetail objDetail, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetObjectDetailInfo(lObjectID, out objDetail, out uiReturnCode);
        }

        public bool CheckObjectExistence(List<long> lObjectIDList, uint uiRepositoryID, out List<bool> bResultList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.CheckObjectExistence(lObjectIDList, out bResultList, out uiReturnCode);
        }

        /// <summary>
        /// 登録前チェック：登録後の総数が上限を超えないこと、登録するオブジェクト同士が同じでないこと
        /// </summary>
        public bool CheckBeforeRegisterObjects(List<ObjectDetail> clsObjectDetailList, uint uiRepositoryID, out uint uiReturnCode)
        {
            // Each entry is expanded with ObjectOutlineHelper.GetAllObjectList, and both checks
            // below run on the expanded list.
            var objects = clsObjectDetailList.SelectMany(o => ObjectOutlineHelper.GetAllObjectList(o)).ToList();
            using (var logic = Logic(uiRepositoryID))
            {
                bool isOverCount;
                // Only objects with ObjectID 0 or less count as additions. Example: 5 expanded
                // objects, 3 of them with ObjectID 0, ask whether 3 more objects fit. If the count
                // query itself fails, its own return code is passed back.
                if (!logic.IsOverTotalObjectCount(objects.Count(o => 0 >= o.ObjectID), out isOverCount, out uiReturnCode))
                {
                    return false;
                }
                if (isOverCount)
                {
                    uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_OVER_TOTAL_OBJECT_COUNT;
                    return false;
                }
                // Every pair is compared once, giving n(n-1)/2 calls (4950 for 100 objects), and
                // objects that already have IDs are included. The first match ends the check.
                for (int i = 0; i < objects.Count; i++)
                {
                    for (int j = i + 1; j < objects.Count; j++)
                    {
                        if (logic.CheckSameObject(objects[i], objects[j]))
                        {
                            uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_SAME_OBJECT;
                            return false;
                        }
                    }
                }
            }
            // On this path uiReturnCode keeps the value set by IsOverTotalObjectCount.
            return true;
        }

        public bool UpdateTagFileCategory(byte[] byTagData, ObjectDetail objDetail, string strLanguage, uint uiRepositoryID, out byte[] byUpdateTagData, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.UpdateTagFileCategory(byTagData, objDetail, strLanguage, out byUpdateTagData, out uiReturnCode);
        }

        public bool UpdateTagFiles(List<byte[]> byTagDataList, List<ObjectDetail> objDetailList, uint uiRepositoryID, out List<byte[]> byUpdateTagDataList, out ReturnInfo retInfo)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.UpdateTagFiles(byTagDataList, objDetailList, out byUpdateTagDataList, out retInfo);
        }

        public bool GetObjectOutlines(List<long> lObjectIDList, bool bDelObjFlg, uint uiRepositoryID, out List<ObjectDetail> objOutlineList, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetObjectOutlines(lObjectIDList, bDelObjFlg, out objOutlineList, out uiReturnCode);
        }

        public bool ConvertDBVersionTo2(uint uiRepositoryID, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.ConvertDBVersionTo2(out uiReturnCode);
        }

        /// <summary>
        /// 接続維持メッセージ：リポジトリごとに最新の受信データを保持する
        /// </summary>
        public bool KeepAliveMessage(int iMessageNo, MiroMex.Def.common.KeepAliveData keepAliveData, uint uiRepositoryID, out uint uiReturnCode)
        {
            // Lock on the shared list itself, because per-call instances with Multiple concurrency
            // let several keep-alive calls write at once.
            lock (IQAPWCFWindowsService.KeepAliveList)
            {
                // The entry for the repository ID is overwritten, so only the latest data per
                // repository is held.
                IQAPWCFWindowsService.KeepAliveList[(int)uiRepositoryID] = keepAliveData;
            }
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            return true;
        }

        public bool GetBranchInfoList(long lObjectID, uint uiRepositoryID, out List<BranchInfo> lstBranches, out List<UserDefinedTag> lstUserDefineTags, out uint uiReturnCode)
        {
            // From here on the bool is derived from the manager's code with ErrUtility.IsSuccess,
            // so the two cannot disagree.
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.GetAllRelateBranches(lObjectID, out lstBranches, out lstUserDefineTags);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool GetObjectRevisionRange(long lObjectID, uint uiRepositoryID, out long[] arrRevisionRange, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.GetObjectRevisionRange(lObjectID, out arrRevisionRange);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool AnalyzeRevisionLogInfoFromTagFiles(List<string> lstTagFileRelativePaths, long lRevision, uint uiRepositoryID, out List<ObjectOutline> lstObjectOutlines, out uint uiReturnCode)
        {
            bool bRet;
            using (var logic = Logic(uiRepositoryID))
                bRet = logic.AnalyzeRevisionLogInfoFromTagFiles(lstTagFileRelativePaths, lRevision, out lstObjectOutlines);
            // The manager reports only success or failure here, so every failure becomes
            // RETURN_ERROR_UNEXPECTED.
            uiReturnCode = bRet ? (uint)EnReturnCode.RETURN_SUCCESS : (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
            return bRet;
        }

        public bool IsRenamedFolder(long lObjectID, string sFolderName, uint uiRepositoryID, out bool bIsRenamed, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.IsRenamedFolder(lObjectID, sFolderName, out bIsRenamed);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool RenameFolder(long lFolderObjectID, long lRevision, string sNewName, uint uiRepositoryID, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.RenameFolder(lFolderObjectID, lRevision, sNewName);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool GetFolderNameAtRevision(long lFolderObjectID, long lRevision, uint uiRepositoryID, out string sFolderName, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.GetFolderNameAtRevision(lFolderObjectID, lRevision, out sFolderName);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool GetMatchForwardFolderNames(string sFolderName, uint uiRepositoryID, out List<string> lstMatchFolderNames, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.GetMatchForwardFolderNames(sFolderName, out lstMatchFolderNames);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool IsFolderNameExisted(string sFolderName, uint uiRepositoryID, out bool bIsExisted, out uint uiReturnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                uiReturnCode = logic.IsFolderNameExisted(sFolderName, out bIsExisted);
            return ErrUtility.IsSuccess(uiReturnCode);
        }

        public bool GetObjectParentOutline(List<long> ObjectIDList, uint uiRepositoryID, out List<ObjectDetail> objectDetailList, bool delObjFlg, out uint returnCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.GetObjectParentOutline(ObjectIDList, out objectDetailList, delObjFlg, out returnCode);
        }

        public bool IsOverTotalObjectCount(int addObjectCount, uint uiRepositoryID, out bool isOverCount, out uint resultCode)
        {
            using (var logic = Logic(uiRepositoryID))
                return logic.IsOverTotalObjectCount(addObjectCount, out isOverCount, out resultCode);
        }

        /// <summary>
        /// Returns the message unchanged without reading configuration or opening a manager.
        /// </summary>
        public string GetEchoText(string message)
        {
            return message;
        }

        public bool GetRepositoryLabels(out List<RepositoryLabel> repositoryLabels, out uint uiReturnCode)
        {
            // Read from configuration on each call. A malformed Repositories setting throws here
            // instead of producing an error code.
            repositoryLabels = Repositories;
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            return true;
        }
    }
}
