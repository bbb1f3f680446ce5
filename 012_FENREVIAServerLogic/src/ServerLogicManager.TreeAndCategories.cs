/*
 * Reads the object hierarchy and the user-defined tag (category) list from the repository database
 * for tree display, and saves tag edits together with the tag usages of one object. Each public
 * method first calls CheckDBConnection on a new DBServiceManager. It then opens one repository per
 * table through GetConnection with the same port and repository ID fields and disposes it with
 * using. SaveCategory runs one transaction on the tag table and one on tag usage, commits them in
 * that order and then rereads the list through GetCategoryList. Results come back as a bool plus a
 * return code, and the public methods and the converter turn any exception into
 * FUNCTION_REVIEW_SYSTEM_ERROR.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiroMex.Def;
using MiroMex.Def.common;
using MiroMex.DataModel;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using IQAPDBService.Util;

namespace FENREVIAServerLogic
{
    /// <summary>
    /// サーバ内部ロジック管理クラス
    /// </summary>
    public partial class ServerLogicManager : IDisposable
    {
        #region ツリー表示
        /// <summary>
        /// 構成情報全取得
        /// </summary>
        /// <param name="objOutlineList">構成情報リスト</param>
        /// <param name="userDefinedTagList">分類リスト</param>
        /// <param name="uiReturnCode">戻り値</param>
        /// <returns></returns>
        public bool GetAllObjectDetail(bool bDelObjFlg, bool bReadOnlyFolderFlg, out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            // 返却値
            uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            // Both out lists are created before any work, so callers never get null. After a later
            // failure, objOutlineList may already hold the roots built so far.
            objOutlineList = new List<ObjectDetail>();
            userDefinedTagList = new List<UserDefinedTag>();

            //------------------------
            // トランザクション処理 start
            //------------------------
            bool returnVal = true;
            List<ObjectModel> objModel = null;
            try
            {
                //--------------------------
                // 同一リポジトリ内に書き込み中のリポジトリがないかをチェック
                //--------------------------
                DBServiceManager manager = new DBServiceManager();
                // On a false result uiReturnCode keeps the code CheckDBConnection wrote, and
                // nothing is read.
                if (!manager.CheckDBConnection(this.m_uiPostgrePort, this.m_uiRepositoryID, out uiReturnCode))
                {
                    //--------------------------
                    // 同一リポジトリ内に書き込み中のリポジトリが有る場合、処理を終了する
                    //--------------------------
                    return false;
                }
                ObjectDetail objDetail = null;

                //--------------------------
                // 構成情報取得
                //--------------------------
                using (ObjectModelRepository objModelRepository =
                    new ObjectModelRepository(
                        manager.GetConnection(
                            this.m_uiPostgrePort,
                            this.m_uiRepositoryID)))
                {
                    // bDelObjFlg is handed to FindAll, so the repository decides here whether rows
                    // marked deleted are included. The same flag goes to GetChildObjectDetailInfo
                    // for the subtrees.
                    returnVal = objModelRepository.FindAll(bDelObjFlg, out objModel, out uiReturnCode);
                    if (!returnVal)
                    {
                        return false;
                    }

                    // 親のIDが「0」のオブジェクト構成情報モデルを再取得
                    // 再帰的に子のオブジェクト構成情報取得
                    foreach (var target in objModel)
                    {
                        // 親のIDをもたない最上位階層の行オブジェクトを検索
                        if (0 == target.ParentObjectID)
                        {
                            // モデルからオブジェクト構成情報クラスに変換
                            returnVal = this.ConvertObjectModelToObjectDetail(target, out objDetail, out uiReturnCode, true, target.ObjectID);
                            // The root's own ObjectID is passed as the last argument here.
                            // GetObjectDetailsInfo passes the requested object's ID for the same
                            // parameter instead.
                            if (!returnVal)
                            {
                                return false;
                            }

                            // Children are read from depth EGET_DEPTH.TWO through the still-open
                            // objModelRepository. A root is added to objOutlineList only after its
                            // subtree has been built, and any failure stops the loop with the
                            // callee's code.
                            returnVal = this.GetChildObjectDetailInfo(objDetail, bDelObjFlg, (int)EGET_DEPTH.TWO, objModelRepository, objDetail.ObjectID, out uiReturnCode);
                            if (!returnVal)
                            {
                                return false;
                            }
                            // Roots keep the order in which FindAll returned them; no sorting is
                            // applied at this level.
                            objOutlineList.Add(objDetail);
                        }
                    }
                }

                //--------------------------
                // 分類リスト取得
                //--------------------------
                List<UserDefinedTag> userDefinedTagListTemp = new List<UserDefinedTag>();
                // The tags are read through a second repository from another GetConnection call,
                // after the object repository has been disposed.
                using (UserDefinedTagModelRepository userDefinedTagModelRepository
                    = new UserDefinedTagModelRepository(
                        manager.GetConnection(
                            this.m_uiPostgrePort,
                            this.m_uiRepositoryID)))
                {
                    List<UserDefinedTagModel> userDefinedTagModelList;
                    // Every UserDefinedTag built from this result gets DelFlg false here, while
                    // GetCategoryList copies the stored flag instead.
                    returnVal = userDefinedTagModelRepository.FindActiveAll(out userDefinedTagModelList, out uiReturnCode);
                    if (!returnVal)
                    {
                        return false;
                    }
                    UserDefinedTag userDefinedTagItem;
                    foreach (var target in userDefinedTagModelList)
                    {
                        userDefinedTagItem = new UserDefinedTag
                        {
                            TagID = target.TagID,
                            TagName = target.TagName,
                            TagColorR = target.TagColor_R,
                            TagColorG = target.TagColor_G,
                            TagColorB = target.TagColor_B,
                            DelFlg = false
                        };
                        userDefinedTagListTemp.Add(userDefinedTagItem);
                    }
                }
                // Reorders the tags by ascending TagID. indexOrg walks 0, 1, 2, ... and for each
                // value the first tag with that ID is appended, while index counts how many have
                // been placed. For TagIDs read as 3, 1, 2: indexOrg 0 matches nothing, then 1, 2
                // and 3 each append one tag, index reaches 3 and the loop stops. The number of
                // passes grows with the largest TagID, not with the number of tags.
                if (userDefinedTagListTemp.Count() > 0)
                {
                    int index = 0;
                    int indexOrg = 0;
                    while (index != userDefinedTagListTemp.Count())
                    {
                        foreach (var target in userDefinedTagListTemp)
                        {
                            if (target.TagID == indexOrg)
                            {
                                userDefinedTagList.Add(target);
                                index++;
                                break;
                            }
                        }
                        indexOrg++;
                    }
                }
            }
            catch
            {
                // Exceptions from anywhere in the try end here. The out lists keep whatever was
                // added before the exception.
                uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_SYSTEM_ERROR;
                returnVal = false;
            }
            return returnVal;
        }

        /// <summary>
        /// オブジェクト構成モデルからオブジェクト構成クラスに変換
        /// </summary>
        /// <param name="objOutlineModel">オブジェクト構成モデル</param>
        /// <param name="objOutline">オブジェクト構成クラス</param>
        /// <param name="uiReturnCode">戻り値</param>
        /// <returns></returns>
        private bool ConvertObjectOutlineModelToObjectOutline(
                    ObjectOutlineModel objOutlineModel,
                    out ObjectDetail objOutline,
                    out uint uiReturnCode)
        {
            // 返却値
            uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            // usetag is reassigned to a new UseTagDetail for every usage row, so each entry added
            // to objOutline.UseTagDetail is a separate object.
            UseTagDetail usetag = null;
            try
            {
                objOutline = new ObjectDetail();
                objOutline.ObjectID = objOutlineModel.ObjectID;
                // The stored date and time texts are joined with a space and parsed with
                // DateTime.Parse in the current culture. Unparsable text throws, and the catch
                // below turns that into a system error with a null objOutline.
                objOutline.RegistratedDateTime = DateTime.Parse(objOutlineModel.RegistratedDate + " " + objOutlineModel.RegistratedTime);
                objOutline.ObjectName = objOutlineModel.ObjectName;
                objOutline.ObjectType = objOutlineModel.ObjectType;
                objOutline.ObjectSupportModel = objOutlineModel.ObjectSupportModel;
                objOutline.ObjectModifiedDateTime = DateTime.Parse(objOutlineModel.ObjectModifiedDate + " " + objOutlineModel.ObjectModifiedTime);
                objOutline.ObjectRelativePath = objOutlineModel.ObjectRelativePath;
                objOutline.ObjectFileName = objOutlineModel.ObjectFileName;
                objOutline.ObjectFileSize = objOutlineModel.ObjectFileSize;
                objOutline.BranchParentObjectID = objOutlineModel.BranchParentObjectID;
                objOutline.BranchParentRevision = objOutlineModel.BranchParentRevision;
                objOutline.BranchRootObjectID = objOutlineModel.BranchRootObjectID;
                objOutline.AddedRevision = objOutlineModel.AddedRevision;
                objOutline.DeletedRevision = objOutlineModel.DeletedRevision;
                objOutline.ObjectSubType = objOutlineModel.ObjectSubType;

                //ファイル構成状態のチェック
                long lConfig = objOutlineModel.FileConfiguration;
                // The switch assigns only the exact ADD or DELETE value inside this range; any
                // value outside the range becomes NORMAL.
                if (lConfig >= (long)EFILECONFIG.EFILECONFIG_ADD && lConfig <= (long)EFILECONFIG.EFILECONFIG_DELETE)
                {
                    switch (lConfig)
                    {
                        case (long)EFILECONFIG.EFILECONFIG_ADD:
                            objOutline.FileConfiguration = EFILECONFIG.EFILECONFIG_ADD;
                            break;

                        case (long)EFILECONFIG.EFILECONFIG_DELETE:
                            objOutline.FileConfiguration = EFILECONFIG.EFILECONFIG_DELETE;
                            break;
                    }
                }
                else
                {
                    objOutline.FileConfiguration = EFILECONFIG.EFILECONFIG_NORMAL;
                }
                //削除フラグ設定
                if ((int)EDEL_FLG.OFF != objOutlineModel.DelFlg)
                {
                    // Any DelFlg other than OFF, not only ON, marks the detail as deleted.
                    objOutline.DeletedFlg = true;
                }
                else
                {
                    objOutline.DeletedFlg = false;
                }
                // Each usage row is appended to objOutline.UseTagDetail, which this code adds to
                // without creating it. A null UseTagDetailModels would throw and end in the catch.
                foreach (var usetagModel in objOutlineModel.UseTagDetailModels)
                {
                   usetag =  new UseTagDetail();
                   usetag.TagID = usetagModel.TagID;
                   usetag.UpdateDate = usetagModel.UpdateDate;
                   usetag.UpdateTime = usetagModel.UpdateTime;
                    objOutline.UseTagDetail.Add(usetag);
                }
            }
            catch
            {
                // objOutline is an out parameter and must be assigned on every path, so it is set
                // to null before the failure result.
                objOutline = null;
                uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_SYSTEM_ERROR;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 再帰的に子のオブジェクト構成情報取得
        /// </summary>
        /// <param name="objOutline">親のオブジェクト構成クラス</param>
        /// <param name="objOutlineModelList">オブジェクト構成モデルリスト</param>
        /// <param name="uiReturnCode">戻り値</param>
        /// <param name="iLevel">取得するツリーのレベル（5階層以上あってはならない）</param>
        /// <returns></returns>
        private bool GetChildObjectOutline(ObjectOutline objOutline, List<ObjectOutlineModel> objOutlineModelList, bool bDelObjFlg, int iLevel, out uint uiReturnCode)
        {
            // Passes a null set, so no descendant IDs are collected.
            return GetChildObjectOutline(objOutline, objOutlineModelList, bDelObjFlg, iLevel, null, out uiReturnCode);
        }

        /// <summary>
        /// Builds the subtree under objOutline from the flat objOutlineModelList by matching
        /// ParentObjectID to the parent's ObjectID and recursing with iLevel + 1. When idNotShowSet
        /// is given, the ObjectID of every descendant is added to it, but not that of objOutline
        /// itself. The same set is handed to every deeper call.
        /// </summary>
        private bool GetChildObjectOutline(ObjectOutline objOutline, List<ObjectOutlineModel> objOutlineModelList, bool bDelObjFlg, int iLevel, HashSet<Int64> idNotShowSet, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            var returnVal = true;
            
            // 削除フラグがtrueなら、削除フラグがtrueのモデルも取得する
            List<ObjectOutlineModel> objOutlineModelLists = null;
            // With bDelObjFlg false, only rows whose DelFlg equals OFF become children, and their
            // own children are never visited. A deleted node therefore hides everything below it.
            if (bDelObjFlg)
            {
                objOutlineModelLists = objOutlineModelList.Where(temp =>
                    temp.ParentObjectID == objOutline.ObjectID).ToList();
            }
            else
            {
                objOutlineModelLists = objOutlineModelList.Where(temp =>
                    temp.ParentObjectID == objOutline.ObjectID && temp.DelFlg == (int)EDEL_FLG.OFF).ToList();
            }
            // The depth limit is checked only when there are children to add. A node reached with
            // iLevel 5 and no children is accepted, but one reached with iLevel 5 that has
            // children fails with FUNCTION_REVIEW_DATA_BROKEN. For example, a root called with
            // iLevel 2 has its children called with 3, their children with 4, and so on.
            if (null != objOutlineModelLists && 0 < objOutlineModelLists.Count)
            {
                if (4 < iLevel)
                {
                    uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_DATA_BROKEN;
                    return false;
                }
                // Children are ordered by Position before conversion; LINQ orderby keeps the list
                // order for equal Position values.
                var objOutlineModelListsTemp = from temp in objOutlineModelLists orderby temp.Position select temp;
                var objOutlineModelListSort = new List<ObjectOutlineModel>(objOutlineModelListsTemp);

                // A new collection replaces the children only when at least one child exists. A
                // node without children keeps whatever ObjectOutlineChildren it already had.
                objOutline.ObjectOutlineChildren = new ObservableCollection<ObjectOutline>();
                ObjectDetail objOutlineTemp;
                foreach (var objOutlineModel in objOutlineModelListSort)
                {
                    // The converter yields an ObjectDetail, which serves as the ObjectOutline node
                    // both for the recursive call and for the parent's children collection.
                    returnVal = this.ConvertObjectOutlineModelToObjectOutline(objOutlineModel, out objOutlineTemp, out uiReturnCode);
                    if (!returnVal)
                    {
                        return false;
                    }
                    if(idNotShowSet != null)
                    {
                        idNotShowSet.Add(objOutlineTemp.ObjectID);
                        // The whole objOutlineModelList is filtered again for every node, so the
                        // cost grows with the list size times the number of nodes.
                        returnVal = this.GetChildObjectOutline(objOutlineTemp, objOutlineModelList, bDelObjFlg, iLevel + 1, idNotShowSet, out uiReturnCode);
                    }
                    else
                    {
                        returnVal = this.GetChildObjectOutline(objOutlineTemp, objOutlineModelList, bDelObjFlg, iLevel + 1, out uiReturnCode);
                    }

                    
                    if (!returnVal)
                    {
                        return false;
                    }
                    // A child is attached only after its own subtree has been built. A failure
                    // below returns at once and leaves this parent's collection partly filled.
                    objOutline.ObjectOutlineChildren.Add(objOutlineTemp);
                }
            }
            // returnVal stays true when there are no children, which ends the recursion at leaves.
            return returnVal;
        }
        #endregion

        #region 分類編集
        /// <summary>
        /// 分類リスト取得
        /// </summary>
        /// <param name="uiReturnCode">戻り値</param>
        /// <returns></returns>
        public bool GetCategoryList(out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            // The out list starts empty, so it is never null even when the read fails or throws.
            userDefinedTagList = new List<UserDefinedTag>();
            uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            //------------------------
            // トランザクション処理 start
            //------------------------
            bool returnVal = true;
            try
            {

                //--------------------------
                // 同一リポジトリ内に書き込み中のリポジトリがないかをチェック
                //--------------------------
                DBServiceManager manager = new DBServiceManager();
                if (!manager.CheckDBConnection(this.m_uiPostgrePort, this.m_uiRepositoryID, out uiReturnCode))
                {
                    //--------------------------
                    // 同一リポジトリ内に書き込み中のリポジトリが有る場合、処理を終了する
                    //--------------------------
                    return false;
                }

                //--------------------------
                // 分類リスト取得
                //--------------------------
                UserDefinedTagModelRepository userDefinedTagModelRepository
                    = new UserDefinedTagModelRepository(
                        manager.GetConnection(
                            this.m_uiPostgrePort,
                            this.m_uiRepositoryID));
                // The repository is created before this using statement and disposed when the
                // block ends.
                using (userDefinedTagModelRepository)
                {
                    List<UserDefinedTagModel> userDefinedTagModelList;
                    // On a FindActiveAll failure, returnVal is false, uiReturnCode carries the
                    // repository code, and the list stays empty.
                    returnVal = userDefinedTagModelRepository.FindActiveAll(out userDefinedTagModelList, out uiReturnCode);
                    if (returnVal)
                    {
                        List<UserDefinedTag> userDefinedTagListTemp = new List<UserDefinedTag>();
                        foreach (var target in userDefinedTagModelList)
                        {
                            // DelFlg is taken from the stored row: it is true only when the row's
                            // flag equals ON.
                            userDefinedTagListTemp.Add(
                                new UserDefinedTag
                                {
                                    TagID = target.TagID,
                                    TagName = target.TagName,
                                    TagColorR = target.TagColor_R,
                                    TagColorG = target.TagColor_G,
                                    TagColorB = target.TagColor_B,
                                    DelFlg = (int)EDEL_FLG.ON == target.DelFlg
                                });
                        }
                        // The same ascending TagID ordering as in GetAllObjectDetail. indexOrg
                        // counts up from 0, and the first tag with each ID is appended until as
                        // many tags as were read have been placed.
                        if (userDefinedTagListTemp.Count() > 0)
                        {
                            int index = 0;
                            int indexOrg = 0;
                            while (index != userDefinedTagListTemp.Count())
                            {
                                foreach (var target in userDefinedTagListTemp)
                                {
                                    if (target.TagID == indexOrg)
                                    {
                                        userDefinedTagList.Add(target);
                                        index++;
                                        break;
                                    }
                                }
                                indexOrg++;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including one from the repository or its disposal, is reported as
                // a system error with returnVal false.
                uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_SYSTEM_ERROR;
                returnVal = false;
            }
            return returnVal;
        }

        /// <summary>
        /// 分類保存
        /// </summary>
        /// <param name="objectOutline">参照依頼を出す構成情報</param>
        /// <param name="userDefinedTagList">登録する分類リスト（オペレーションフラグに基づいて編集されていないかもしれない）</param>
        /// <param name="userDefinedTagList_Updated">登録後に取得した分類リスト（最新）</param>
        /// <param name="retInfo">リターンコードなど返却値</param>
        /// <returns></returns>
        public bool SaveCategory(ObjectOutline objectOutline, List<UserDefinedTag> userDefinedTagList, out List<UserDefinedTag> userDefinedTagList_Updated, out ReturnInfo retInfo)
        {
            // retInfo and the updated list are created first, so both out parameters are set on
            // every return path.
            retInfo = new ReturnInfo();
            userDefinedTagList_Updated = new List<UserDefinedTag>();
            //------------------------
            // トランザクション処理 start
            //------------------------
            bool returnVal = true;
            bool hasObjectOutline;
            uint uiFunctionResult = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            ObjectOutlineModel objectOutlineModel = null;
            uint uiFunctionResult2 = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            // hasUserDefinedTagList enables the tag-table edits. hasObjectOutline needs an object,
            // its UseTagDetail and a nonzero ObjectID, and it enables the deleted checks and the
            // usage update. hasObjectOutline is also forced to true later whenever a tag is
            // deleted.
            bool hasUserDefinedTagList = (null != userDefinedTagList);
            hasObjectOutline = null != objectOutline && null != objectOutline.UseTagDetail && (long)0 != objectOutline.ObjectID;
            try
            {
                DBServiceManager manager = new DBServiceManager();
                // Nothing is written when the check fails; its code goes straight into retInfo.
                if (!manager.CheckDBConnection(this.m_uiPostgrePort, this.m_uiRepositoryID, out uiFunctionResult))
                {
                    retInfo.uiReturnCode = uiFunctionResult;
                    return false;
                }

                //----------------------------------------
                // 処理開始時点で選択されている物理ファイルが既に「削除」されているかの確認
                //----------------------------------------
                if (hasObjectOutline)
                {
                    using (ObjectOutlineModelRepository objectOutlineModelRepository
                        = new ObjectOutlineModelRepository(
                            manager.GetConnection(
                                this.m_uiPostgrePort,
                                this.m_uiRepositoryID)))
                    {
                        // The object is reread by ID so that a deletion made after the caller
                        // loaded the tree is caught. A row with DelFlg ON ends the save with
                        // FUNCTION_TAGREVIEW_OBJECT_DELETED_MODIFIED before any transaction
                        // starts.
                        returnVal = objectOutlineModelRepository.FindById(objectOutline.ObjectID, out objectOutlineModel, out uiFunctionResult);
                        if (!returnVal)
                        {
                            retInfo.uiReturnCode = uiFunctionResult;
                            return false;
                        }
                        //----------------------------------------
                        // 構成情報ツリー表示更新中、ほかユーザによって編集や削除されていないかの確認
                        //----------------------------------------
                        if ((int)EDEL_FLG.ON == objectOutlineModel.DelFlg)
                        {
                            retInfo.uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_OBJECT_DELETED_MODIFIED;
                            return false;
                        }
                    }
                }
                UserDefinedTagModelRepository userDefinedTagModelRepository
                    = new UserDefinedTagModelRepository(
                        manager.GetConnection(
                            this.m_uiPostgrePort,
                            this.m_uiRepositoryID));
                //--------------------------
                // 分類処理 start
                //--------------------------
                using (userDefinedTagModelRepository)
                {
                    // ---data.db 排他処理 start---
                    returnVal = userDefinedTagModelRepository.BeginTransaction(out uiFunctionResult);
                    // The tag-table transaction begun just above covers every tag update and
                    // insert below, and each later failure path calls Rollback on it.
                    if (!returnVal)
                    {
                        retInfo.uiReturnCode = uiFunctionResult;
                        return false;
                    }

                    List<UserDefinedTagModel> userDefinedTagModelList;
                    // FindAll reads every tag, deleted ones included, inside the transaction. This
                    // snapshot serves the deleted-tag check and, filtered to active rows, the
                    // count limit and the duplicate-name check.
                    returnVal = userDefinedTagModelRepository.FindAll(out userDefinedTagModelList, out uiFunctionResult);
                    if (!returnVal)
                    {
                        // Rollback's own result goes into uiFunctionResult2, so it never
                        // overwrites the code that caused the failure.
                        userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                        retInfo.uiReturnCode = uiFunctionResult;
                        return returnVal;
                    }

                    //----------------------------------------
                    // 構成情報ツリー表示更新中、ほかユーザによって分類が削除されていないかの確認
                    //----------------------------------------
                    if (hasObjectOutline)
                    {
                        bool foundDeletedTag = false;
                        // Each tag the object uses is looked up in the snapshot, and a TagID with
                        // no stored row is passed over. The first tag found with DelFlg ON aborts
                        // the save and puts its name in retInfo.strCategoryName.
                        foreach (var target in objectOutline.UseTagDetail)
                        {
                            UserDefinedTagModel userDefined = userDefinedTagModelList.Find(temp => target.TagID == temp.TagID);
                            if (null != userDefined && (int)EDEL_FLG.ON == userDefined.DelFlg)
                            {
                                retInfo.uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_TAG_DELETED_MODIFIED;
                                retInfo.strCategoryName = userDefined.TagName;
                                foundDeletedTag = true;
                                break;
                            }
                        }
                        if (foundDeletedTag)
                        {
                            userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                            return false;
                        }
                    }
                    //----------------------------------------
                    // <User_Defined_Tag>テーブルへの分類操作処理 start
                    //----------------------------------------
                    if (hasUserDefinedTagList)
                    {
                        //----------------------------------------
                        // 事前情報確認 start
                        //----------------------------------------
                        List<UserDefinedTagModel> userDefinedTagModelListActive
                            = userDefinedTagModelList.FindAll(temp => (int)EDEL_FLG.OFF == temp.DelFlg);
                        // An item with DelFlg true counts as a deletion and one with a negative
                        // TagID as an insertion; an item that is both falls in both lists.
                        List<UserDefinedTag> userDefinedTagListToBeDeleted
                            = userDefinedTagList.FindAll(temp => temp.DelFlg == true);
                        List<UserDefinedTag> userDefinedTagListToBeInserted
                            = userDefinedTagList.FindAll(temp => temp.TagID < 0);
                        //----------------------------------------
                        // 分類件数が０～１００以内にはいらない場合エラー
                        //----------------------------------------
                        if (100 < (userDefinedTagModelListActive.Count - userDefinedTagListToBeDeleted.Count + userDefinedTagListToBeInserted.Count))
                        {
                            // Reached when active minus deletions plus insertions exceeds 100.
                            // With 98 active tags, 1 deletion and 4 insertions, the result 101 is
                            // rejected and iRegisteredCategoryCount reports 98; with 3 insertions
                            // the result is 100 and is allowed.
                            retInfo.uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_TAGS_OVER_ONE_HUNDRED;
                            retInfo.iRegisteredCategoryCount = userDefinedTagModelListActive.Count;
                            userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                            return false;
                        }
                        UserDefinedTagModel existingUserDefinedTagModel = null;
                        //----------------------------------------
                        // 分類情報更新
                        //----------------------------------------
                        foreach (var target in userDefinedTagList)
                        {
                            // Every item, new ones included, is looked up by ID. Only items whose
                            // stored row exists and is not marked ON reach Update, so deletion
                            // requests for existing tags also pass through Update here.
                            returnVal = userDefinedTagModelRepository.FindById(target.TagID, out existingUserDefinedTagModel, out uiFunctionResult);
                            if (!returnVal)
                            {
                                userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                                retInfo.uiReturnCode = uiFunctionResult;
                                return false;
                            }
                            if (null != existingUserDefinedTagModel && (int)EDEL_FLG.ON != existingUserDefinedTagModel.DelFlg)
                            {
                                returnVal = userDefinedTagModelRepository.Update(target, true, out uiFunctionResult);
                            }
                            // When no Update is made, returnVal still holds the FindById result,
                            // so skipped items do not count as failures.
                            if (!returnVal)
                            {
                                userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                                retInfo.uiReturnCode = uiFunctionResult;
                                return false;
                            }
                        }
                        //----------------------------------------
                        // 事前確認済
                        // 分類名重複での自動登録エラー チェック
                        //----------------------------------------
                        foreach (var userDefinedTagItem in userDefinedTagListToBeInserted)
                        {
                            // New names are compared with exact string equality against the active
                            // names in the snapshot taken before the updates above. A rename made
                            // in this same call is therefore not seen here.
                            foreach (var userDefinedTagModelTarget in userDefinedTagModelListActive)
                            {
                                if (userDefinedTagItem.TagName == userDefinedTagModelTarget.TagName)
                                {
                                    retInfo.uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_REGISTER_SAME_TAG;
                                    retInfo.strCategoryName = userDefinedTagItem.TagName;
                                    userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                                    return false;
                                }
                            }
                        }
                        //----------------------------------------
                        // 自動登録処理 start
                        //----------------------------------------
                        foreach (var tag in userDefinedTagListToBeInserted)
                        {
                            // The new row takes its name, colors and delete flag from the item,
                            // but not its TagID. model.TagID is read after Add as the ID the row
                            // received.
                            UserDefinedTagModel model = new UserDefinedTagModel
                            {
                                TagName = tag.TagName,
                                TagColor_R = tag.TagColorR,
                                TagColor_G = tag.TagColorG,
                                TagColor_B = tag.TagColorB,
                                DelFlg = tag.DelFlg ? (int)EDEL_FLG.ON : (int)EDEL_FLG.OFF
                            };
                            returnVal = userDefinedTagModelRepository.Add(
                                    model,
                                    true,
                                    out uiFunctionResult);
                            //----------------------------------------
                            // 構成情報の仮分類IDを登録後の分類IDに置き換え
                            //----------------------------------------
                            if (hasObjectOutline)
                            {
                                // Usages that still carry this item's temporary TagID switch to
                                // the new ID, but only when exactly one usage matches. The change
                                // is made on the UseTagDetail object itself, so the usage update
                                // below sees the real ID.
                                var usetaglist = objectOutline.UseTagDetail.Where(x => x.TagID == tag.TagID);
                                if (null != usetaglist && 1 == usetaglist.Count())
                                {
                                    usetaglist.ToList()[0].TagID = model.TagID;
                                }
                            }
                            //--------------------------
                            // 登録エラー
                            //--------------------------
                            if (!returnVal)
                            {
                                userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                                retInfo.uiReturnCode = uiFunctionResult;
                                return returnVal;
                            }
                        }
                    }

                    // Usage rows go through a second repository with its own GetConnection call
                    // and transaction. It is nested inside the tag repository's using block, so
                    // both stay open until the commits.
                    UseTagDetailModelRepository useTagDetailModeRepository
                        = new UseTagDetailModelRepository(
                            manager.GetConnection(
                                this.m_uiPostgrePort,
                                this.m_uiRepositoryID));
                    using (useTagDetailModeRepository)
                    {
                        //----------------------------------------
                        // use_Tag_Detailテーブルへの分類操作処理 start
                        //----------------------------------------
                        returnVal = useTagDetailModeRepository.BeginTransaction(out uiFunctionResult);
                        if (!returnVal)
                        {
                            retInfo.uiReturnCode = uiFunctionResult;
                            return false;
                        }
                        //----------------------------------------
                        // ツリー表示に反映している分類を最新分類に更新
                        //----------------------------------------
                        if (hasObjectOutline)
                        {
                            // The object's whole UseTagDetail, now holding real IDs, is written
                            // with the false flag. A failure rolls back both transactions.
                            returnVal = useTagDetailModeRepository.Update(objectOutline, false, out uiFunctionResult);
                            if (!returnVal)
                            {
                                retInfo.uiReturnCode = uiFunctionResult;
                                userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                                useTagDetailModeRepository.Rollback(out uiFunctionResult2);
                                return returnVal;
                            }
                        }
                        //----------------------------------------
                        // use_Tag_Detailテーブルから削除タグの削除
                        //----------------------------------------
                        if (hasUserDefinedTagList)
                        {
                            foreach (var target in userDefinedTagList)
                            {
                                if (target.DelFlg)
                                {
                                    // Usage rows of each tag marked for deletion are removed by
                                    // category ID. Setting hasObjectOutline makes the usage Save
                                    // and Commit below run even when no object was given.
                                    returnVal = useTagDetailModeRepository.DeletebyCategoryID(target.TagID, out uiFunctionResult);
                                    if (!returnVal)
                                    {
                                        retInfo.uiReturnCode = uiFunctionResult;
                                        userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                                        useTagDetailModeRepository.Rollback(out uiFunctionResult2);
                                        return returnVal;
                                    }
                                    hasObjectOutline = true;
                                }
                            }
                        }
                        //----------------------------------------
                        // user_defined_tagとuse_tag_detailのトランザクションのコミット
                        //----------------------------------------
                        returnVal = userDefinedTagModelRepository.Commit(out uiFunctionResult);
                        // The tag table is committed first. After that, a failure in the usage
                        // steps rolls back only the usage transaction, and the committed tag
                        // changes remain.
                        if (!returnVal)
                        {
                            retInfo.uiReturnCode = uiFunctionResult;
                            userDefinedTagModelRepository.Rollback(out uiFunctionResult2);
                            useTagDetailModeRepository.Rollback(out uiFunctionResult2);
                            return false;
                        }
                        //----------------------------------------
                        // dataDBにそのままUPDATEを行ってから、その後コミットする
                        //----------------------------------------
                        if (hasObjectOutline)
                        {
                            // Save writes the pending usage changes before Commit. Both run only
                            // when hasObjectOutline is true, either from the start or after a tag
                            // deletion.
                            returnVal = useTagDetailModeRepository.Save(out uiFunctionResult);
                            if (!returnVal)
                            {
                                retInfo.uiReturnCode = uiFunctionResult;
                                useTagDetailModeRepository.Rollback(out uiFunctionResult2);
                                return returnVal;
                            }
                            returnVal = useTagDetailModeRepository.Commit(out uiFunctionResult);
                            if (!returnVal)
                            {
                                retInfo.uiReturnCode = uiFunctionResult;
                                useTagDetailModeRepository.Rollback(out uiFunctionResult2);
                                return false;
                            }
                        }
                    }
                }
                //------------------------
                // トランザクション処理 end
                //------------------------
                returnVal = this.GetCategoryList(out userDefinedTagList_Updated, out uiFunctionResult);
            }
            catch
            {
                uiFunctionResult = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_SYSTEM_ERROR;
                returnVal = false;
            }
            // The bool and code from the closing GetCategoryList call become the result, so a save
            // whose commits succeeded can still return false if that reread fails. Early returns
            // have already set their own code, and the catch path also arrives here.
            retInfo.uiReturnCode = uiFunctionResult;
            return returnVal;
        }
        #endregion

        #region オブジェクト詳細表示
        /// <summary>
        /// オブジェクト詳細情報取得
        /// </summary>
        /// <param name="lObjectID">オブジェクトID</param>
        /// <param name="objDetail">オブジェクト詳細情報</param>
        /// <param name="objUserDefinedTagList">分類取得</param>
        /// <param name="uiReturnCode">戻り値</param>
        /// <returns></returns>
        public bool GetObjectDetailsInfo(Int64 lObjectID, bool bDelObjFlg, out ObjectDetail objDetail, out List<UserDefinedTag> objUserDefinedTagList, out uint uiReturnCode)
        {
            // 返却値
            uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_OK;
            // Both outputs stay null on failure, and objDetail is reset to null explicitly when a
            // later step fails.
            objDetail = null;
            objUserDefinedTagList = null;

            //------------------------
            // トランザクション処理 start
            //------------------------
            bool returnVal = true;
            ObjectModel objModel = null;
            Int64 lObjectIDTemp = lObjectID;
            int iLevelCount = 0;
            try
            {
                //--------------------------
                // 同一リポジトリ内に書き込み中のリポジトリがないかをチェック
                //--------------------------
                DBServiceManager manager = new DBServiceManager();
                if (!manager.CheckDBConnection(this.m_uiPostgrePort, this.m_uiRepositoryID, out uiReturnCode))
                {
                    //--------------------------
                    // 同一リポジトリ内に書き込み中のリポジトリが有る場合、処理を終了する
                    //--------------------------
                    return false;
                }

                using (ObjectModelRepository objModelRepository =
                    new ObjectModelRepository(
                        manager.GetConnection(
                            this.m_uiPostgrePort,
                            this.m_uiRepositoryID)))
                {
                    //----------------------------------------
                    // 引数で取得したオブジェクトデータが最上位項目（親のいない行について）の検索
                    // 5階層以上になることはない！そのため、５回走行した時点でreturn
                    //----------------------------------------
                    for (iLevelCount = 1; iLevelCount <= 4; iLevelCount++)
                    {
                        // Walks up from the requested object through ParentObjectID, with at most
                        // four lookups, until a row whose parent is 0 is found. For a chain root,
                        // a, b, c with c requested, the lookups read c, b, a and root, breaking
                        // with iLevelCount 4. One more level leaves iLevelCount at 5.
                        returnVal = objModelRepository.FindById(lObjectIDTemp, out objModel, out uiReturnCode);
                        if (!returnVal)
                        {
                            return false;
                        }
                        // 親のIDをもたない最上位階層の行オブジェクトを検索
                        if (0 == objModel.ParentObjectID)
                        {
                            // 発見
                            break;
                        }
                        lObjectIDTemp = objModel.ParentObjectID;
                    }
                    // iLevelCount exceeds 4 only when the loop ran out without finding a root,
                    // which is reported as broken data.
                    if (4 < iLevelCount)
                    {
                        uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_DATA_BROKEN;
                        return false;
                    }
                    // モデルからオブジェクト構成情報クラスに変換
                    returnVal = this.ConvertObjectModelToObjectDetail(objModel, out objDetail, out uiReturnCode, true, lObjectID);
                    // The root is converted, but the requested lObjectID is passed as the last
                    // argument and again to GetChildObjectDetailInfo, whereas GetAllObjectDetail
                    // passes each root's own ID.
                    if (!returnVal)
                    {
                        objDetail = null;
                        return false;
                    }
                    // 子のオブジェクト構成取得
                    returnVal = this.GetChildObjectDetailInfo(objDetail, bDelObjFlg, (int)EGET_DEPTH.TWO, objModelRepository, lObjectID, out uiReturnCode);
                    // After the subtree is built, the tag list is read with the same manager and
                    // its result becomes the method's result; objDetail is kept even if that read
                    // fails.
                    if (!returnVal)
                    {
                        objDetail = null;
                        return false;
                    }
                    //----------------------------------------
                    // 分類取得
                    //----------------------------------------
                    returnVal = this.GetUserDefinedTagList(manager, out objUserDefinedTagList, out uiReturnCode);
                }
            }
            catch
            {
                uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_REVIEW_SYSTEM_ERROR;
                returnVal = false;
            }
            return returnVal;
        }
        #endregion
    }
}
