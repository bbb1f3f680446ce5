using System.Collections.Generic;
using System.ServiceModel;

using MiroMex.Def;
using MiroMex.DataModel;

// mod start 20151104 CT9企画_抽出条件1(オブジェクト種別)
namespace IQAPWCFService
// mod end 20151104 CT9企画_抽出条件1(オブジェクト種別)
{
    //TagFileの解析インタフェースを追加
    [ServiceContract(Namespace = "http://IQAPWCFService")]
    public interface IAPServerFunction
    {
        // サーバーにアクセスできるか確認する
        [OperationContract]
        bool CheckConnection(uint uiRepositoryID
                            , int iFileMajorPart
                            , int iFileMinorPart
                            , out string strServerAppVersion
                            , out uint uiReturnCode);

        // オブジェクトを登録する。
        [OperationContract]
        bool SaveObjects(List<ObjectDetail> clsObjectList, long lParentID, uint uiRepositoryID, out long lNewRootOjbectID, out List<UserDefinedTag> objUserDefinedTagList, out uint uiReturnCode);

        // オブジェクトを登録する。
        [OperationContract]
        bool SaveObject(ObjectDetail clsObject, bool bCheckCategory, uint uiRepositoryID, out uint uiReturnCode);

        /// <summary>
        /// 検索条件指定取得
        /// </summary>
        /// <param name="lstSearch"></param>
        /// <param name="bDelObjFlg"></param>
        /// <param name="bReadOnlyFolderFlg"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="lstObjectOutline"></param>
        /// <param name="lstObjectType"></param>
        /// <param name="lstUserDefinedTag"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetObjectSearchInfo(List<string> lstSearch, bool bDelObjFlg, bool bReadOnlyFolderFlg, uint uiRepositoryID, out List<ObjectDetail> lstObjectOutline, out List<string> lstObjectType, out List<UserDefinedTag> lstUserDefinedTag, out uint uiReturnCode);

        /// <summary>
        /// DB取得(全件)
        /// </summary>
        /// <param name="bDelObjFlg"></param>
        /// <param name="bReadOnlyFolderFlg"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objOutlineList"></param>
        /// <param name="userDefinedTagList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetAllObjectOutline(bool bDelObjFlg, bool bReadOnlyFolderFlg, uint uiRepositoryID, out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode);

        /// <summary>
        /// DB取得(全件/詳細情報付)
        /// </summary>
        /// <param name="bDelObjFlg"></param>
        /// <param name="bReadOnlyFolderFlg"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objOutlineList"></param>
        /// <param name="userDefinedTagList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetAllObjectDetail(bool bDelObjFlg, bool bReadOnlyFolderFlg, uint uiRepositoryID, out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode);


        /// <summary>
        /// カテゴリー一覧取得
        /// </summary>
        /// <param name="uiRepositoryID"></param>
        /// <param name="userDefinedTagList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetCategoryList(uint uiRepositoryID, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode);

        /// <summary>
        /// カテゴリー保存
        /// </summary>
        /// <param name="objectOutline"></param>
        /// <param name="userDefinedTagList"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="userDefinedTagList_Updated"></param>
        /// <param name="retInfo"></param>
        /// <returns></returns>
        [OperationContract]
        bool SaveCategory(ObjectOutline objectOutline, List<UserDefinedTag> userDefinedTagList, uint uiRepositoryID, out List<UserDefinedTag> userDefinedTagList_Updated, out ReturnInfo retInfo);

        /// <summary>
        /// タグファイル情報一括解析
        /// </summary>
        /// <param name="byTagDataList"></param>
        /// <param name="objDefList"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objDetailList"></param>
        /// <param name="retInfoList"></param>
        /// <returns></returns>
        [OperationContract]
        bool AnalyzeTagFiles(List<byte[]> byTagDataList, List<ObjectDetail> objDefList, uint uiRepositoryID, out List<ObjectDetail> objDetailList, out List<ReturnInfo> retInfoList);

        /// <summary>
        /// GP2/3:オブジェクト詳細情報取得
        /// </summary>
        /// <param name="lObjectID"></param>
        /// <param name="bDelObjFlg"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objDetail"></param>
        /// <param name="objUserDefinedTagList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetObjectDetailsInfo(long lObjectID, bool bDelObjFlg, uint uiRepositoryID, out ObjectDetail objDetail, out List<UserDefinedTag> objUserDefinedTagList, out uint uiReturnCode);


        /// <summary>
        /// GP2000/3:オブジェクト詳細情報取得
        /// ※GetObjectDetailsInfo（GP2000/3：オブジェクト詳細情報取得）から、ローカルフォルダのみ取得する機能を除いた物
        /// </summary>
        /// <param name="lObjectID"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objDetail"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetObjectDetailInfo(long lObjectID, uint uiRepositoryID, out ObjectDetail objDetail, out uint uiReturnCode);


        /// <summary>
        /// オブジェクト存在確認
        /// </summary>
        /// <param name="lObjectIDList"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="bResultList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool CheckObjectExistence(List<long> lObjectIDList, uint uiRepositoryID, out List<bool> bResultList, out uint uiReturnCode);

        /// <summary>
        /// 登録前チェック
        /// </summary>
        /// <param name="clsObjectDetailList"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool CheckBeforeRegisterObjects(List<ObjectDetail> clsObjectDetailList, uint uiRepositoryID, out uint uiReturnCode);

        /// <summary>
        /// カテゴリ情報を更新したタグファイル作成（1ファイルのみ）
        /// </summary>
        /// <param name="byTagData"></param>
        /// <param name="objDetail"></param>
        /// <param name="strLanguage"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="byUpdateTagData"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateTagFileCategory(byte[] byTagData, ObjectDetail objDetail, string strLanguage, uint uiRepositoryID, out byte[] byUpdateTagData, out uint uiReturnCode);

        /// <summary>
        /// register者、registerd、sizeを更新したタグファイル作成
        /// </summary>
        /// <param name="byTagDataList"></param>
        /// <param name="objDetailList"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="byUpdateTagDataList"></param>
        /// <param name="retInfo"></param>
        /// <returns></returns>
        [OperationContract]
        bool UpdateTagFiles(List<byte[]> byTagDataList, List<ObjectDetail> objDetailList, uint uiRepositoryID, out List<byte[]> byUpdateTagDataList, out ReturnInfo retInfo);

        /// <summary>
        /// obejctOutlineDBから指定したobjectを取得する
        /// </summary>
        /// <param name="lObjectIDList"></param>
        /// <param name="bDelObjFlg"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objOutlineList"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetObjectOutlines(List<long> lObjectIDList, bool bDelObjFlg, uint uiRepositoryID, out List<ObjectDetail> objOutlineList, out uint uiReturnCode);

        /// <summary>
        /// CT4企画  DBVersion1.0をDBVersion2.0へ更新し、KeepAliveStatusを更新する
        /// </summary>
        /// <param name="uiRepositoryID"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool ConvertDBVersionTo2(uint uiRepositoryID, out uint uiReturnCode);

        /// <summary>
        /// メッセージを受け取る（接続維持メッセージ）
        /// </summary>
        /// <param name="iMessageNo"></param>
        /// <param name="keepAliveData"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool KeepAliveMessage(int iMessageNo, MiroMex.Def.common.KeepAliveData keepAliveData, uint uiRepositoryID, out uint uiReturnCode);

        // CT5.0/5.1(ブランチ) add start
        /// <summary>
        /// 分岐情報一覧を取得する
        /// </summary>
        /// <param name="lObjectID"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="lstBranches"></param>
        /// <param name="lstUserDefineTags"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetBranchInfoList(long lObjectID, uint uiRepositoryID,out List<BranchInfo> lstBranches, out List<UserDefinedTag> lstUserDefineTags, out uint uiReturnCode);
        // CT5.0/5.1(ブランチ) add end

        /// <summary>
        /// CT6だとDBには同じオブジェクトIDで複数のリビジョン情報（初回リビジョンと最新リビジョン）が入っている
        /// それぞれのリビジョンを取得する
        /// </summary>
        /// <param name="lObjectID"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="arrRevisionRange"></param>
        /// <param name="uiReturnCode"></param>
        [OperationContract]
        bool GetObjectRevisionRange(long lObjectID, uint uiRepositoryID, out long[] arrRevisionRange,out uint uiReturnCode);

        // mod start 20151104 CT9企画_抽出条件1(オブジェクト種別)
        [OperationContract]
        bool AnalyzeRevisionLogInfoFromTagFiles(List<string> lstTagFileRelativePaths, long lRevision, uint uiRepositoryID, out List<ObjectOutline> lstObjectOutlines, out uint uiReturnCode);
        // mod end 20151104 CT9企画_抽出条件1(オブジェクト種別)
        // フォルダリネーム機能
        /// <summary>
        /// 指定したフォルダでリネームがあるか判定する
        /// </summary>
        /// <param name="lObjectID"></param>
        /// <param name="sFolderName"></param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="bIsRenamed"></param>
        /// <param name="uiReturnCode"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsRenamedFolder(long lObjectID, string sFolderName, uint uiRepositoryID, out bool bIsRenamed, out uint uiReturnCode);

        /// <summary>
        /// A rename is keyed by folder ID and revision, the same pair GetFolderNameAtRevision reads
        /// a name back by. So the name a folder had at one revision can differ from its name at
        /// another. The bool return reports whether the call itself went through, and uiReturnCode
        /// carries the result code. Like every operation here, the method is exposed through its
        /// OperationContract. Renaming it or changing its parameter list changes the contract, and
        /// clients built against the old one stop matching.
        /// </summary>
        [OperationContract]
        bool RenameFolder(long lFolderObjectID, long lRevision, string sNewName, uint uiRepositoryID, out uint uiReturnCode);

        /// <summary>
        /// Reads the name the folder had at the given revision, not its current name. A caller that
        /// wants the latest name passes the latest revision. On a false return, sFolderName should
        /// not be used; it is set only because out parameters must always be assigned.
        /// </summary>
        [OperationContract]
        bool GetFolderNameAtRevision(long lFolderObjectID, long lRevision, uint uiRepositoryID, out string sFolderName, out uint uiReturnCode);

        /// <summary>
        /// Returns every folder name that matches sFolderName as a list, which may be empty. An
        /// empty list is a valid answer, not a failure; failure shows in the bool return and
        /// uiReturnCode.
        /// </summary>
        [OperationContract]
        bool GetMatchForwardFolderNames(string sFolderName, uint uiRepositoryID, out List<string> lstMatchFolderNames, out uint uiReturnCode);

        /// <summary>
        /// The answer is in bIsExisted, not in the return value. A false return means the check
        /// itself failed and says nothing about whether the name exists. Callers that test only the
        /// return value would treat a failed check and a missing name the same way.
        /// </summary>
        [OperationContract]
        bool IsFolderNameExisted(string sFolderName, uint uiRepositoryID, out bool bIsExisted, out uint uiReturnCode);
        // mod start 20160401 クターク機能(仕様 3.2)
        /// <summary>
        /// ObjectOutlineDBから指定したObjectOutlinePk(複数)の親データを取得する
        /// </summary>
        /// <param name="ObjectIDList">key</param>
        /// <param name="uiRepositoryID"></param>
        /// <param name="objectDetailList">Value(ObjectDetail)</param>
        /// <param name="delObjFlg">削除済みフォルダ取得フラグ</param>
        /// <param name="returnCode">処理結果</param>
        /// <returns></returns>
        [OperationContract]
        bool GetObjectParentOutline(List<long> ObjectIDList, uint uiRepositoryID,out List<ObjectDetail> objectDetailList, bool delObjFlg, out uint returnCode);
        // mod end 20160401 クターク機能(仕様 3.2)

        [OperationContract]
        bool IsOverTotalObjectCount(int addObjectCount, uint uiRepositoryID, out bool isOverCount, out uint resultCode);

        /// <summary>
        /// This is the only operation that takes no repository ID and returns no result code. It
        /// can therefore be called before any repository is chosen, and it gives a plain reply.
        /// </summary>
        [OperationContract]
        string GetEchoText(string message);

        /// <summary>
        /// Needs no repository ID, so it can be called before a client knows which repository to
        /// work with. Here the bool return and uiReturnCode follow the same pattern as the other
        /// operations.
        /// </summary>
        [OperationContract]
        bool GetRepositoryLabels(out List<RepositoryLabel> repositoryLabels, out uint uiReturnCode);
    }
}
