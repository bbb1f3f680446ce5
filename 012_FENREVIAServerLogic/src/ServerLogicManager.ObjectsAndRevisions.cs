/*
 * Reads repository objects from the database and turns their rows into client data models, and
 * separately exports tag files from SVN at a given revision and parses object fields out of them.
 * Every public database method builds a new DBServiceManager and checks the connection for
 * m_uiPostgrePort and m_uiRepositoryID with the default timeout. It then opens a repository on a
 * connection from GetConnection inside a using block, so the repository is disposed on every exit.
 * Object rows go through ConvertObjectModelToObjectDetail or the outline converter. Child objects
 * are gathered by two recursive walkers that fail with OBJECT_LEVEL_OVER when an object above
 * level 4 has children. Results come back either as a bool plus an out return code or as a uint
 * code alone, and caught exceptions become DATA_ACCESS_FAILED or FOLDER_ACCESS_FAILED.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiroMex.Def;
using System.Net.NetworkInformation;
using System.IO;
using System.Security.Cryptography;
using TagParserCliDll;
using IQAPDBService;
using FENREVIAServerLogic.DataModel;
using CommonLibrary = MiroMex;
using DBService = IQAPDBService;
using DBServiceDataModel = IQAPDBService.DataModel;
using DBServiceRepository = IQAPDBService.Repository;
using SVNServerService = IQAPSVNServerService;


namespace FENREVIAServerLogic
{
    /// <summary>
    /// ServerLogicManager
    /// </summary>
    public partial class ServerLogicManager : IDisposable
    {
        /// <summary>
        /// オブジェクトモデルからオブジェクト詳細データモデルに変換する
        /// </summary>
        /// <param name="objModel">オブジェクトモデル</param>
        /// <param name="objDetail">オブジェクト詳細データモデル</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <param name="bLightweightData">軽量化データ取得 指定時はTRUE、未指定時はFALSE</param>
        /// <param name="lObjectID">オブジェクトID</param>
        /// <returns>処理結果 成功時はTRUE、失敗時はFALSE</returns>
        private bool ConvertObjectModelToObjectDetail(DBServiceDataModel.ObjectModel objModel, out CommonLibrary.DataModel.ObjectDetail objDetail, out uint uiReturnCode, bool bLightweightData = false, long lObjectID = 0)
        {
            // Starts as success, and only the catch at the end replaces it, so a false return from
            // this converter always carries DATA_ACCESS_FAILED.
            uiReturnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;

            try
            {
                // Everything from here to the end is inside the try. Any exception, such as a date
                // that DateTime.Parse cannot read, yields false with objDetail set to null rather
                // than a partly filled object.
                objDetail = new CommonLibrary.DataModel.ObjectDetail();
                // Working variables reused across loop iterations; feature in particular carries
                // the currently open Feature group from one feature row to the next.
                CommonLibrary.DataModel.UseTagDetail ut = null;
                CommonLibrary.DataModel.Feature feature = null;
                CommonLibrary.DataModel.FeatureDetail featureDetail = null;
                CommonLibrary.DataModel.StructElement structedElem = null;

                objDetail.ObjectID = objModel.ObjectID;
                // The database keeps date and time as separate values. They are joined with a
                // single space and parsed together by DateTime.Parse under the current culture's
                // rules.
                objDetail.RegistratedDateTime = DateTime.Parse(objModel.RegistratedDate + " " + objModel.RegistratedTime);
                objDetail.TagFileVersion = objModel.TagFileVersion;
                // The same join-and-parse is applied to the tag file and object created and
                // modified stamps, and a failure in any one of them aborts the whole conversion.
                objDetail.TagFileCreateDateTime = DateTime.Parse(objModel.TagFileCreatedDate + " " + objModel.TagFileCreatedTime);
                objDetail.TagFileModifiedDateTime = DateTime.Parse(objModel.TagFileModifiedDate + " " + objModel.TagFileModifiedTime);
                objDetail.TagSpecVersion = objModel.TagSpecVersion;
                objDetail.Language = objModel.Language;
                objDetail.ObjectName = objModel.ObjectName;
                objDetail.ObjectType = objModel.ObjectType;
                objDetail.ObjectSupportModel = objModel.ObjectSupportModel;
                objDetail.ObjectVersion = objModel.ObjectVersion;
                objDetail.ObjectCreatedDateTime = DateTime.Parse(objModel.ObjectCreatedDate + " " + objModel.ObjectCreatedTime);
                objDetail.ObjectModifiedDateTime = DateTime.Parse(objModel.ObjectModifiedDate + " " + objModel.ObjectModifiedTime);
                objDetail.ObjectFileName = objModel.ObjectFileName;
                objDetail.ObjectFileSize = objModel.ObjectFileSize;
                objDetail.Creator = objModel.Creator;
                objDetail.Remarks = objModel.Remarks;
                objDetail.ObjectRelativePath = objModel.ObjectRelativePath;
                objDetail.BranchParentObjectID = objModel.BranchParentObjectID;
                objDetail.BranchParentRevision = objModel.BranchParentRevision;
                objDetail.BranchRootObjectID = objModel.BranchRootObjectID;
                objDetail.AddedRevision = objModel.AddedRevision;
                objDetail.DeletedRevision = objModel.DeletedRevision;
                objDetail.ObjectSubType = objModel.ObjectSubType;
                // Only NORMAL and BINARY are matched explicitly. The TEXT code and any
                // unrecognised value both fall into default and become TEXT, so an unknown
                // FileConfiguration never fails the conversion.
                switch (objModel.FileConfiguration)
                {
                    case (long)CommonLibrary.Def.common.EFILECONFIG.NORMAL:
                        objDetail.FileConfiguration = CommonLibrary.Def.common.EFILECONFIG.NORMAL;
                        break;
                    case (long)CommonLibrary.Def.common.EFILECONFIG.BINARY:
                        objDetail.FileConfiguration = CommonLibrary.Def.common.EFILECONFIG.BINARY;
                        break;
                    default:
                        objDetail.FileConfiguration = CommonLibrary.Def.common.EFILECONFIG.TEXT;
                        break;
                }

                // Any nonzero DelFlg, not just 1, marks the object as deleted.
                if (0 != objModel.DelFlg)
                {
                    objDetail.DeletedFlg = true;
                }
                else
                {
                    objDetail.DeletedFlg = false;
                }

                // The tag list is always created, so callers get an empty collection rather than
                // null when the model has no tag rows; each row is copied field by field into a
                // fresh UseTagDetail.
                objDetail.UseTagDetail = new ObservableCollection<CommonLibrary.DataModel.UseTagDetail>();
                if (null != objModel.UseTagDetailModels)
                {
                    foreach (DBServiceDataModel.UseTagDetailModel utModel in objModel.UseTagDetailModels)
                    {
                        ut = new CommonLibrary.DataModel.UseTagDetail();

                        ut.TagID = utModel.TagID;
                        ut.UpdateDate = utModel.UpdateDate;
                        ut.UpdateTime = utModel.UpdateTime;

                        objDetail.UseTagDetail.Add(ut);
                    }
                }

                // OutLine, URL and Image are likewise always created empty before the relation
                // rows are sorted into them by DataType; rows of any other type are dropped
                // silently.
                objDetail.OutLine = new ObservableCollection<string>();
                objDetail.URL = new ObservableCollection<string>();
                objDetail.Image = new ObservableCollection<byte[]>();

                if (null != objModel.RelationItemsModels)
                {
                    foreach (DBServiceDataModel.RelationItemsModel riModel in objModel.RelationItemsModels)
                    {
                        switch (riModel.DataType)
                        {
                            case (long)ServerConst.ServerConst.RELATIONDATATYPE.OUTLINE:
                                objDetail.OutLine.Add(riModel.Data);
                                break;

                            case (long)ServerConst.ServerConst.RELATIONDATATYPE.URL:
                                objDetail.URL.Add(riModel.Data);
                                break;

                            case (long)ServerConst.ServerConst.RELATIONDATATYPE.IMAGE:
                                // Full mode keeps every image row, with its file path appended to
                                // ImageNameList; GetObjectDetailInfo converts in this mode.
                                // Lightweight mode keeps at most one image: the first row whose
                                // ObjectID equals lObjectID. With lObjectID 7 and image rows for
                                // objects 7, 7 and 9, only the first row of object 7 is kept.
                                if (!bLightweightData)
                                {
                                    // オブジェクト明細情報の場合
                                    objDetail.Image.Add(riModel.ImageData);
                                    objDetail.ImageNameList.Add(riModel.FilePath);
                                }
                                else
                                {
                                    // 指定したオブジェクトIDと同じ場合は画像情報を取得
                                    if (lObjectID == riModel.ObjectID && objDetail.Image.Count == 0)
                                    {
                                        objDetail.Image.Add(riModel.ImageData);
                                        objDetail.ImageNameList.Add(riModel.FilePath);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }

                // 特徴量リスト初期化
                objDetail.Feature = new List<CommonLibrary.DataModel.Feature>();

                // Feature rows are folded in list order around feature, the currently open group.
                // A summary row closes any open group and opens a new one with its own values. A
                // detail-category row closes any open group, opens a named one, adds its
                // FeatureDetail and closes it at once. Any other row appends a FeatureDetail to
                // the open group. Rows Summary A, X, X, Summary B give group A with two details
                // followed by group B.
                if (null != objModel.FeatureModels)
                {
                    feature = null;

                    foreach (DBServiceDataModel.FeatureModel model in objModel.FeatureModels)
                    {
                        // Grouping depends only on the order of FeatureModels: a non-summary row
                        // is attached to whichever group was opened most recently.
                        if (ServerConst.ServerConst.CATEGORYSUMMARY == model.Category)
                        {
                            // サマリーの場合
                            if (null != feature)
                            {
                                // サマリーがすでに存在する場合
                                objDetail.Feature.Add(feature);
                                feature = null;
                            }

                            feature = new CommonLibrary.DataModel.Feature();

                            feature.FeatureName = model.FeatureName;
                            feature.Category = model.Category;
                            feature.DataType = model.DataType;
                            feature.Comment = model.Comment;
                            feature.Unit = model.Unit;
                            // Numeric alignment codes become the FEATUREALIGNSTRUCT strings; any
                            // other code yields an empty string rather than an error.
                            switch (model.Align)
                            {
                                case (long)ServerConst.ServerConst.FEATUREALIGN.VERTICAL:
                                    feature.Align = ServerConst.ServerConst.FEATUREALIGNSTRUCT.VERTICAL;
                                    break;

                                case (long)ServerConst.ServerConst.FEATUREALIGN.HORIZONTAL:
                                    feature.Align = ServerConst.ServerConst.FEATUREALIGNSTRUCT.HORIZONTAL;
                                    break;

                                default:
                                    feature.Align = "";
                                    break;
                            }

                            // For icon, image and movie types, Data holds the stored file path
                            // instead of the Data column. The same rule is repeated below for
                            // plain details and for struct elements.
                            if (ServerConst.ServerConst.FEATUREICON == model.DataType ||
                                ServerConst.ServerConst.FEATUREIMAGE == model.DataType ||
                                ServerConst.ServerConst.FEATUREMOVIE == model.DataType)
                            {
                                // 画像、動画、アイコンの場合
                                feature.Data = model.FilePath;
                            }
                            else
                            {
                                feature.Data = model.Data;
                            }
                        }
                        else
                        {
                            // A FeatureDetail is built for every non-summary row, including
                            // detail-category rows, so those carry both a group of their own and
                            // one detail.
                            featureDetail = new CommonLibrary.DataModel.FeatureDetail();

                            if (ServerConst.ServerConst.CATEGORYDETAIL == model.Category)
                            {
                                // 詳細情報を表示する場合
                                if (null != feature)
                                {
                                    // 詳細がすでに存在する場合
                                    objDetail.Feature.Add(feature);
                                    feature = null;
                                }

                                // A detail-category group starts with only its name and category;
                                // its type, unit, comment and value go into the FeatureDetail
                                // built above.
                                feature = new CommonLibrary.DataModel.Feature();

                                feature.FeatureName = model.FeatureName;
                                feature.Category = model.Category;
                            }
                            else
                            {
                                // A row of another category that arrives before any summary gets a
                                // fresh group with no name or category, and that group is flushed
                                // later like any other.
                                if (null == feature)
                                {
                                    feature = new CommonLibrary.DataModel.Feature();
                                }

                                if (null == feature.FeatureDetailList)
                                {
                                    feature.FeatureDetailList = new ObservableCollection<CommonLibrary.DataModel.FeatureDetail>();
                                }
                            }

                            // Type, unit, comment and alignment are copied whether the detail
                            // turns out to be scalar or a struct.
                            featureDetail.DataType = model.DataType;
                            featureDetail.Unit = model.Unit;
                            featureDetail.Comment = model.Comment;
                            switch (model.Align)
                            {
                                case (long)ServerConst.ServerConst.FEATUREALIGN.VERTICAL:
                                    featureDetail.Align = ServerConst.ServerConst.FEATUREALIGNSTRUCT.VERTICAL;
                                    break;
                                case (long)ServerConst.ServerConst.FEATUREALIGN.HORIZONTAL:
                                    featureDetail.Align = ServerConst.ServerConst.FEATUREALIGNSTRUCT.HORIZONTAL;
                                    break;

                                default:
                                    featureDetail.Align = "";
                                    break;
                            }

                            // A non-empty FeatureDetailModels list marks a struct: its elements
                            // fill StructElems and featureDetail.Data is left unset. Otherwise the
                            // row's own Data or FilePath becomes the value.
                            if (null != model.FeatureDetailModels && 0 < model.FeatureDetailModels.Count)
                            {
                                // 構造体の場合
                                if (null != model.FeatureDetailModels)
                                {
                                    featureDetail.StructElems = new ObservableCollection<CommonLibrary.DataModel.StructElement>();

                                    foreach (DBServiceDataModel.FeatureDetailModel m in model.FeatureDetailModels)
                                    {
                                        // Each element's type, unit and comment come from its
                                        // StructElementModel. Its value comes from the element row
                                        // itself, taken as path or data according to the element's
                                        // own type.
                                        structedElem = new CommonLibrary.DataModel.StructElement();

                                        structedElem.DataType = m.StructElementModel.DataType;
                                        structedElem.Unit = m.StructElementModel.Unit;
                                        structedElem.Comment = m.StructElementModel.Comment;

                                        if (ServerConst.ServerConst.FEATUREICON == m.StructElementModel.DataType ||
                                            ServerConst.ServerConst.FEATUREIMAGE == m.StructElementModel.DataType ||
                                            ServerConst.ServerConst.FEATUREMOVIE == m.StructElementModel.DataType)
                                        {
                                            // 画像、動画、アイコンの場合
                                            structedElem.Data = m.FilePath;
                                        }
                                        else
                                        {
                                            structedElem.Data = m.Data;
                                        }

                                        featureDetail.StructElems.Add(structedElem);
                                    }
                                }
                            }
                            else
                            {
                                if (ServerConst.ServerConst.FEATUREICON == model.DataType ||
                                    ServerConst.ServerConst.FEATUREIMAGE == model.DataType ||
                                    ServerConst.ServerConst.FEATUREMOVIE == model.DataType)
                                {
                                    // 画像、動画、アイコンの場合
                                    featureDetail.Data = model.FilePath;
                                }
                                else
                                {
                                    featureDetail.Data = model.Data;
                                }
                            }

                            // The detail lands on the currently open group; for a detail-category
                            // row, that is the group just opened above.
                            feature.FeatureDetailList.Add(featureDetail);

                            // Detail-category groups are closed here right after their single
                            // detail, so a following row of another category starts a new unnamed
                            // group.
                            if (ServerConst.ServerConst.CATEGORYDETAIL == model.Category)
                            {
                                // 詳細情報を表示する場合
                                // サマリーがすでに存在する場合
                                objDetail.Feature.Add(feature);
                                feature = null;
                            }
                        }
                    }

                    // Flushes the last open group, since no later row closed it.
                    if (null != feature)
                    {
                        // サマリーがすでに存在する場合
                        objDetail.Feature.Add(feature);
                        feature = null;
                    }
                }
            }
            catch (Exception)
            {
                // The caller never sees a half-built object, and the code reports unreadable data
                // whatever kind of exception occurred.
                objDetail = null;
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
                return false;
            }

            return true;
        }

        /// <summary>
        /// サーバー一括処理結果 オブジェクト情報取得（リポジトリビューア用：小有りデータ）
        /// </summary>
        /// <param name="objDetail">オブジェクト詳細情報</param>
        /// <param name="bDelObjFlg">削除済みオブジェクトフラグ</param>
        /// <param name="iLevel">階層</param>
        /// <param name="repo">オブジェクトモデルリポジトリ</param>
        /// <param name="lObjectID">オブジェクトID</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>処理結果。成功：TRUE、失敗：FALSE</returns>
        private bool GetChildObjectDetailInfo(CommonLibrary.DataModel.ObjectDetail objDetail, bool bDelObjFlg, int iLevel, DBServiceRepository.ObjectModelRepository repo, long lObjectID, out uint uiReturnCode)
        {
            // Init
            uiReturnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;

            // 入力値チェック
            if (null == objDetail)
            {
                // A null target or a null repository is rejected before any database call is made.
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL;
                return false;
            }
            if (null == repo)
            {
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL;
                return false;
            }

            bool bRet = true;
            List<DBServiceDataModel.ObjectModel> childs = null;
            CommonLibrary.DataModel.ObjectDetail child = null;

            // Reads the direct children of this object in one query. bDelObjFlg is forwarded
            // unchanged at every level, so the same deleted-object filter applies to the whole
            // tree, and a failing query returns the repository's own code.
            bRet = repo.FindChildren(objDetail.ObjectID, bDelObjFlg, out childs, out uiReturnCode);
            if (!bRet)
            {
                return bRet;
            }

            // The depth limit is checked only when children exist, so a node past level 4 is
            // allowed as long as it is a leaf. With iLevel 5 and one child the call fails with
            // OBJECT_LEVEL_OVER; with iLevel 5 and no children it succeeds.
            if (null != childs && 0 < childs.Count)
            {
                // 子供がいる場合

                // 階層チェック
                if (4 < iLevel)
                {
                    uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.OBJECT_LEVEL_OVER;
                    return false;
                }

                // The children collection is created only when there is at least one child.
                objDetail.ObjectOutlineChildren = new ObservableCollection<CommonLibrary.DataModel.ObjectOutline>();
                foreach (DBServiceDataModel.ObjectModel child_Model in childs)
                {
                    child = new CommonLibrary.DataModel.ObjectDetail();
                    // データモデルへ変換
                    bRet = ConvertObjectModelToObjectDetail(child_Model, out child, out uiReturnCode, true, lObjectID);
                    if (false == bRet)
                    {
                        return false;
                    }

                    // 再帰呼出
                    bRet = GetChildObjectDetailInfo(child, bDelObjFlg, iLevel + 1, repo, lObjectID, out uiReturnCode);
                    if (false == bRet)
                    {
                        return false;
                    }

                    // 子供の追加（オブジェクト概要情報）
                    objDetail.ObjectOutlineChildren.Add(child);
                }
            }

            // bRet is true here, either from the successful FindChildren call or from the last
            // successful child.
            return bRet;
        }

        /// <summary>
        /// オブジェクト情報取得
        /// </summary>
        /// <param name="lObjectID">オブジェクトID</param>
        /// <param name="objDetail">オブジェクト詳細情報</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>処理結果。成功：TRUE、失敗：FALSE</returns>
        public bool GetObjectDetailInfo(long lObjectID, out CommonLibrary.DataModel.ObjectDetail objDetail, out uint uiReturnCode)
        {
            // Each early return below passes on the code set by whichever call failed; objDetail
            // stays null unless conversion runs.
            uiReturnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;
            objDetail = null;   // 出力の初期化
            bool bRet = true;   // 返却用

            DBServiceDataModel.ObjectModel objModel = null;

            try
            {
                // A fresh DBServiceManager is used per call, and the connection is verified with
                // the default timeout before a repository is opened on it.
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                if (false == cServMgr.CheckDBConnection(
                        m_uiPostgrePort, m_uiRepositoryID,
                        out uiReturnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return false;
                }

                {
                    // The using block disposes the repository on every exit, including the early
                    // returns inside it.
                    using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                    {
                        // A missing ID or a query error surfaces as FindById's false together with
                        // its code.
                        bRet = repo.FindById(lObjectID, out objModel, out uiReturnCode);
                        if (!bRet)
                        {
                            return bRet;
                        }

                        // データモデルへ変換
                        bRet = ConvertObjectModelToObjectDetail(objModel, out objDetail, out uiReturnCode);
                        if (false == bRet)
                        {
                            return bRet;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception thrown while connecting, querying or converting becomes
                // DATA_ACCESS_FAILED.
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// オブジェクトの存在を確認する
        /// </summary>
        /// <param name="lObjectIDList">オブジェクトIDリスト</param>
        /// <param name="bResultList">結果リスト（オブジェクトIDの順序で格納）</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>処理結果 成功時はTRUE、失敗時はFALSE</returns>
        public bool CheckObjectExistence(List<long> lObjectIDList, out List<bool> bResultList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;
            // The result list is created before validation, so callers always receive a non-null
            // list, which is empty on bad input.
            bResultList = new List<bool>();

            // A null or empty ID list is treated as bad input rather than as a request with
            // nothing to check.
            if (lObjectIDList == null || lObjectIDList.Count == 0)
            {
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL;
                return false;
            }

            bool bRet = true;   // 返却用

            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();

                // Same connection pattern as GetObjectDetailInfo; a failed check returns the
                // manager's code with the result list still empty.
                if (false == cServMgr.CheckDBConnection(
                        m_uiPostgrePort, m_uiRepositoryID,
                        out uiReturnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return false;
                }

                {
                    using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                    {
                        bool bResult = false;

                        // IDs are checked one query at a time in input order, so bResultList[i]
                        // answers lObjectIDList[i], and duplicate IDs are queried and answered
                        // again. For IDs 3, 8, 3 where only 3 exists, the list is true, false,
                        // true.
                        foreach (long lObjectID in lObjectIDList)
                        {
                            // DB検索
                            bRet = repo.CheckObjectExistence(lObjectID, out bResult, out uiReturnCode);
                            if (!bRet)
                            {
                                // A query failure returns at once with the repository's code.
                                // bResultList then holds only the answers gathered so far and is
                                // shorter than the input.
                                return bRet;
                            }

                            bResultList.Add(bResult);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An exception replaces the code with DATA_ACCESS_FAILED; answers already added
                // stay in the list.
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// オブジェクト概要情報取得
        /// </summary>
        /// <param name="lObjectIDList">オブジェクトIDリスト</param>
        /// <param name="bDelObjFlg">削除済みオブジェクトフラグ</param>
        /// <param name="objOutlineList">オブジェクト概要情報</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>処理結果。成功：TRUE、失敗：FALSE</returns>
        public bool GetObjectOutlines(List<long> lObjectIDList, bool bDelObjFlg, out List<CommonLibrary.DataModel.ObjectDetail> objOutlineList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;
            // The output list always exists; on failure it keeps the outlines completed before the
            // failing ID.
            objOutlineList = new List<CommonLibrary.DataModel.ObjectDetail>();   // 出力の初期化
            bool bRet = true;   // 返却用

            // 入力値チェック
            if (null == lObjectIDList ||
                0 >= lObjectIDList.Count)
            {
                // Count cannot be negative, so this test rejects only a null or empty list.
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL;
                return false;
            }

            DBServiceDataModel.ObjectOutlineModel objOutlineModel = null;
            CommonLibrary.DataModel.ObjectDetail objOutline = null;

            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                if (false == cServMgr.CheckDBConnection(
                        m_uiPostgrePort, m_uiRepositoryID,
                        out uiReturnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return false;
                }

                {
                    // Outline reads use ObjectOutlineModelRepository, a different repository type
                    // from the detail path. One instance serves every ID and the whole recursive
                    // child walk.
                    using (DBServiceRepository.ObjectOutlineModelRepository repo = new DBServiceRepository.ObjectOutlineModelRepository(cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                    {
                        // Each ID yields one tree: the object is read, converted and given its
                        // descendants before it is added, so the output keeps input order.
                        foreach (var lObjectID in lObjectIDList)
                        {
                            // ファミリ取得
                            bRet = repo.FindById(lObjectID, out objOutlineModel, out uiReturnCode);
                            if (!bRet)
                            {
                                return bRet;
                            }

                            // データモデルへ変換
                            bRet = ConvertObjectOutlineModelToObjectOutline(objOutlineModel, out objOutline, out uiReturnCode);
                            if (false == bRet)
                            {
                                objOutline = null;
                                return bRet;
                            }
                            // オブジェクト情報取得（仕様書出力用） 内部処理
                            bRet = GetChildObjectOutline(objOutline, bDelObjFlg, 2, repo, out uiReturnCode);
                            if (false == bRet)
                            {
                                objOutline = null;
                                return bRet;
                            }

                            // オブジェクト概要リストに追加
                            objOutlineList.Add(objOutline);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An exception ends processing of all remaining IDs with DATA_ACCESS_FAILED.
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// オブジェクト情報取得（仕様書出力用） 再帰内部処理
        /// </summary>
        /// <param name="objOutline">オブジェクト詳細情報</param>
        /// <param name="bDelObjFlg">削除済みオブジェクトフラグ</param>
        /// <param name="iLevel">階層</param>
        /// <param name="repo">オブジェクトモデルリポジトリ</param>
        /// <param name="uiReturnCode">リターンコード</param>
        /// <returns>処理結果。成功：TRUE、失敗：FALSE</returns>
        private bool GetChildObjectOutline(CommonLibrary.DataModel.ObjectOutline objOutline, bool bDelObjFlg, int iLevel, DBServiceRepository.ObjectOutlineModelRepository repo, out uint uiReturnCode)
        {
            // Init
            uiReturnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;

            // 入力値チェック
            if (null == objOutline)
            {
                // Same guards as GetChildObjectDetailInfo, applied here to outline models read
                // through the outline repository.
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL;
                return false;
            }
            if (null == repo)
            {
                uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.INPUT_PARAM_ILLEGALL;
                return false;
            }

            bool bRet = true;
            List<DBServiceDataModel.ObjectOutlineModel> childs = null;
            CommonLibrary.DataModel.ObjectDetail child = null;

            // bDelObjFlg is forwarded at every level, so deleted children are included or excluded
            // the same way throughout the tree.
            bRet = repo.FindChildren(objOutline.ObjectID, bDelObjFlg, out childs, out uiReturnCode);
            if (!bRet)
            {
                return bRet;
            }

            // As in the detail walk, the limit applies only to nodes that have children: iLevel 4
            // with children passes, iLevel 5 with children fails.
            if (null != childs && 0 < childs.Count)
            {
                // 子供がいる場合

                // 階層チェック
                if (4 < iLevel)
                {
                    uiReturnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.OBJECT_LEVEL_OVER;
                    return false;
                }

                objOutline.ObjectOutlineChildren = new ObservableCollection<CommonLibrary.DataModel.ObjectOutline>();
                foreach (DBServiceDataModel.ObjectOutlineModel Model in childs)
                {
                    // データモデルへ変換
                    bRet = ConvertObjectOutlineModelToObjectOutline(Model, out child, out uiReturnCode);
                    if (false == bRet)
                    {
                        return false;
                    }

                    // 再帰呼出
                    bRet = GetChildObjectOutline(child, bDelObjFlg, iLevel + 1, repo, out uiReturnCode);
                    if (false == bRet)
                    {
                        return false;
                    }

                    // 子供の追加（オブジェクト概要情報）
                    objOutline.ObjectOutlineChildren.Add(child);
                }
            }

            return bRet;
        }

        /// <summary>
        /// 特定のオブジェクトに関連するブランチリストを取得する
        /// </summary>
        ///<param name="objectID">オブジェクトID</param>
        /// <param name="branches">ブランチリストモデル</param>
        /// <param name="userDefinedTags">カテゴリリスト</param>
        /// <returns>処理結果 成功時はSUCCESS、失敗時はエラー</returns>
        public uint GetAllRelateBranches(long objectID, out List<CommonLibrary.DataModel.BranchInfo> branches, out List<CommonLibrary.DataModel.UserDefinedTag> userDefinedTags)
        {
            // Reports through a uint code alone. Both lists are created up front, so they are
            // never null, even when a failure occurs before they are filled.
            uint returnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;
            branches = new List<CommonLibrary.DataModel.BranchInfo>();
            userDefinedTags = new List<CommonLibrary.DataModel.UserDefinedTag>();
            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                // CheckDBConnection writes its code into returnCode, so a failed check returns
                // that code unchanged.
                if (false == cServMgr.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID,
                        out returnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return returnCode;
                }

                using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(
                    cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                {
                    // 特定のオブジェクトに関連するブランチリストを取得
                    List<DBServiceDataModel.ObjectModel> objModels = null;
                    // The repository returns a code instead of a bool; anything other than
                    // DBRESULT_SUCCESS is passed straight back with branches still empty.
                    returnCode = repo.GetAllRelateBranches(objectID, out objModels);
                    if (returnCode != (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS)
                    {
                        return returnCode;
                    }

                    // ブランチリストに変換
                    CommonLibrary.DataModel.BranchInfo branchInfo = null;
                    // Each related object row becomes one BranchInfo, in the order the repository
                    // returned them. A conversion failure returns DATA_ACCESS_FAILED, leaving the
                    // branches converted so far in the list.
                    foreach (DBServiceDataModel.ObjectModel objModel in objModels)
                    {
                        if (!ConvertObjectModelToBranchInfo(objModel, out branchInfo, out returnCode))
                        {
                            return returnCode;
                        }
                        branches.Add(branchInfo);
                    }
                }

                //カテゴリリストを取得する
                if (!GetCategoryList(out userDefinedTags, out returnCode))
                {
                    return returnCode;
                }
            }
            catch (Exception)
            {
                // Exceptions, including any from GetCategoryList, yield DATA_ACCESS_FAILED.
                returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
            }

            return returnCode;
        }

        /// <summary>
        /// オブジェクトモデルからブランチ情報詳細データモデルに変換する
        /// </summary>
        /// <param name="objModel">オブジェクトモデル</param>
        /// <param name="branchInfo">オブジェクト詳細データモデル</param>
        /// <param name="returnCode">リターンコード</param>
        /// <returns>処理結果 成功時はTRUE、失敗時はFALSE</returns>
        private static bool ConvertObjectModelToBranchInfo(DBServiceDataModel.ObjectModel objModel, out CommonLibrary.DataModel.BranchInfo branchInfo, out uint returnCode)
        {
            // Init
            returnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;
            try
            {
                // Copies only identity, path, branch lineage, revision and deletion fields plus
                // the tag list. No date text is parsed here, so bad date values cannot fail this
                // converter as they can the detail converter.
                branchInfo = new CommonLibrary.DataModel.BranchInfo();
                branchInfo.ObjectID = objModel.ObjectID;
                branchInfo.ObjectName = objModel.ObjectName;
                branchInfo.ObjectType = objModel.ObjectType;
                branchInfo.ObjectSupportModel = objModel.ObjectSupportModel;
                branchInfo.ObjectRelativePath = objModel.ObjectRelativePath;
                branchInfo.BranchParentObjectID = objModel.BranchParentObjectID;
                branchInfo.BranchParentRevision = objModel.BranchParentRevision;
                branchInfo.BranchRootObjectID = objModel.BranchRootObjectID;
                branchInfo.AddedRevision = objModel.AddedRevision;
                branchInfo.DeletedRevision = objModel.DeletedRevision;
                // As in the detail converter, any nonzero DelFlg counts as deleted.
                branchInfo.DeletedFlg = (0 != objModel.DelFlg);

                //使用タグ情報
                branchInfo.UseTagDetail = new ObservableCollection<CommonLibrary.DataModel.UseTagDetail>();
                // The tag list is always created, so it is empty rather than null when the model
                // has no tag rows.
                if (null != objModel.UseTagDetailModels)
                {
                    foreach (DBServiceDataModel.UseTagDetailModel utModel in objModel.UseTagDetailModels)
                    {
                        var ut = new CommonLibrary.DataModel.UseTagDetail();

                        ut.TagID = utModel.TagID;
                        ut.UpdateDate = utModel.UpdateDate;
                        ut.UpdateTime = utModel.UpdateTime;

                        branchInfo.UseTagDetail.Add(ut);
                    }
                }
                return true;
            }
            catch
            {
                // A null objModel or any other exception ends with branchInfo null and
                // DATA_ACCESS_FAILED.
                branchInfo = null;
                returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
                return false;
            }
        }

        /// <summary>
        /// リビジョンの範囲を取得する
        /// </summary>
        /// <param name="objectID">オブジェクトID</param>
        /// <param name="revisionRange">リビジョンの範囲({最小, 最大})</param>
        /// <returns>処理結果 成功時はSUCCESS、失敗時はエラー</returns>
        public uint GetObjectRevisionRange(long objectID, out long[] revisionRange)
        {
            uint returnCode = (uint)Const.DBConst.EDB_RESULTCD.DBRESULT_SUCCESS;
            // A two-slot array is handed back even when the connection check fails or an exception
            // occurs before the repository writes the output; in that case both slots are zero.
            revisionRange = new long[2];
            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                if (false == cServMgr.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID,
                        out returnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return returnCode;
                }

                using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(
                    cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                {
                    // The repository's code is returned as is, and its array replaces the default
                    // one.
                    returnCode = repo.GetObjectRevisionRange(objectID, out revisionRange);
                }
            }
            catch (Exception)
            {
                returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.DATA_ACCESS_FAILED;
            }

            return returnCode;
        }

        /// <summary>
        /// ファイルリストからファイルを一時的にサーバ内にダウンロードし、
        /// リビジョンログ取得用情報を取得する。
        /// </summary>
        /// <param name="tagFileRelativePaths">リビジョン取得対象のファイルリスト（TP:tagファイル）</param>
        /// <param name="revision">リビジョン情報</param>
        /// <param name="objectOutlines">取得したTP情報から取得したリビジョンログ取得用情報リスト</param>
        /// <returns>処理結果 成功：TRUE、失敗：FALSE</returns>
        public bool AnalyzeRevisionLogInfoFromTagFiles(List<string> tagFileRelativePaths, long revision, out List<CommonLibrary.DataModel.ObjectOutline> objectOutlines)
        {
            // The output list exists even on failure. On success each outline matches the input
            // path at the same position.
            objectOutlines = new List<CommonLibrary.DataModel.ObjectOutline>();

            // 入力チェック
            if (tagFileRelativePaths == null ||
                tagFileRelativePaths.Count < 1)
            {
                // Null or empty input fails without touching the disk. No return code is reported
                // for any failure in this method, only false.
                return false;
            }

            // ダウンロード先のパスを作る
            string tagFileDownloadPath = string.Empty;
            // tagFileDownloadPath is declared outside the try so that the finally block can remove
            // the folder whichever way the method exits.
            try
            {
                // The work area is a fixed folder tree under the temporary path of the process
                // user.
                string tempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MELVIRIX", "iQAppPortal", "TAG");
                int index = 1;
                // Chooses the first TagData folder number that does not exist yet, starting from
                // 1. If TagData1 and TagData2 are present, TagData3 is used; the do-while always
                // builds at least one candidate.
                do
                {
                    tagFileDownloadPath = System.IO.Path.Combine(tempFolder, "TagData" + index);
                    ++index;
                }
                while (System.IO.Directory.Exists(tagFileDownloadPath));

                // 一時ディレクトリを作成
                var dirInfo = System.IO.Directory.CreateDirectory(tagFileDownloadPath);
                // CreateDirectory also creates any missing parent folders; the Exists check turns
                // an unexpected result into a plain false.
                if (!dirInfo.Exists)
                {
                    return false;
                }
                // One numbered subfolder is created per input path, counting down from Count to 1,
                // so a three-path list gets folders 3, 2 and 1. The parsing loop below looks for
                // file i in folder i.
                index = tagFileRelativePaths.Count;
                for (; index > 0; --index)
                {
                    dirInfo = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(tagFileDownloadPath, index.ToString()));
                    if (!dirInfo.Exists)
                    {
                        return false;
                    }
                }

                // 指定したリポジトリのtagファイルをダウンロードしたパスへエクスポートする
                // ダウンロードする前にWC内の古いtagファイルを削除する
                SVNServerService.ISVNServerServices clsSVNServerServ = new SVNServerService.SVNServerServices();
                // The export receives the whole path list, the revision and the repository ID in
                // one call. If it reports failure, nothing is parsed and the finally block still
                // removes the folder.
                if (!clsSVNServerServ.ExportFileFromSVN(tagFileRelativePaths, tagFileDownloadPath, revision, m_uiRepositoryID, true))
                {
                    return false;
                }

                // ダウンロードしたファイルからタグ情報を解析する
                MiroMex.DataModel.ObjectOutline objectOutline;
                CTagParserCli_SectionInfo sectionInfo;
                CTagParserCli_PartInfo partInfo;
                string filePath;
                uint result;
                string strValue;
                // bufSize is passed unchanged to every GetTagFileItem call below.
                uint bufSize = 5;
                // Only this exact Read result counts as a readable file. Any other value skips the
                // section lookup, and the outline is still added with its fields unset.
                const uint TAGREAD_SUCCESS = 0xF30AE000;

                // ダウンロードしたファイル一覧から対象となるデータのパスを作りタグ情報を取得する
                index = 1;
                foreach (var relativePath in tagFileRelativePaths)
                {
                    // Every path yields an outline, even an unreadable one, so names and paths
                    // start as null and only items actually found overwrite them.
                    objectOutline = new MiroMex.DataModel.ObjectOutline();
                    objectOutline.ObjectName = null;
                    objectOutline.ObjectType = null;
                    objectOutline.ObjectSupportModel = null;
                    objectOutline.ObjectRelativePath = null;

                    // Only the file name of each relative path is kept, placed under its position
                    // number; for a second path a/b/x.tag the file read is x.tag inside subfolder
                    // 2.
                    filePath = System.IO.Path.Combine(tagFileDownloadPath, (index++).ToString(), System.IO.Path.GetFileName(relativePath));

                    // tagファイルを解析する
                    using (CTagParserCli_Read tagReader = new CTagParserCli_Read(filePath, "TAG1"))
                    using (CTagParserCli_TagFileInfo tagFileInfo = new CTagParserCli_TagFileInfo())
                    {
                        // Both parser objects are disposed when this file is finished, before the
                        // file itself is deleted.
                        result = tagReader.Read();
                        if (result == TAGREAD_SUCCESS)
                        {
                            tagReader.GetTagFileInfo(tagFileInfo);

                            // オブジェクトセクションの取得
                            sectionInfo = tagFileInfo.Get("ObjectSection");
                            // Missing sections or items are tolerated: each lookup returns null or
                            // false, and the matching field simply keeps its null value.
                            if (sectionInfo != null)
                            {
                                // オブジェクト情報項目
                                partInfo = sectionInfo.Get("ObjectInformation");
                                if (partInfo != null)
                                {
                                    // オブジェクト名
                                    if (GetTagFileItem(partInfo, "ObjectName", bufSize, out strValue))
                                    {
                                        objectOutline.ObjectName = strValue;
                                    }

                                    // オブジェクトタイプ
                                    if (GetTagFileItem(partInfo, "ObjectType", bufSize, out strValue))
                                    {
                                        // The type read from the tag file goes to
                                        // DisplayObjectType, while ObjectType stays null as set
                                        // above.
                                        objectOutline.DisplayObjectType = strValue;
                                    }

                                    // オブジェクトサポートモデル
                                    if (GetTagFileItem(partInfo, "ObjectSupportModel", bufSize, out strValue))
                                    {
                                        objectOutline.ObjectSupportModel = strValue;
                                    }

                                    // オブジェクトファイル名
                                    if (GetTagFileItem(partInfo, "ObjectFileName", bufSize, out strValue))
                                    {
                                        // The ObjectFileName item is stored as the outline's
                                        // ObjectRelativePath.
                                        objectOutline.ObjectRelativePath = strValue;
                                    }
                                }
                            }
                        }
                    }
                    // Added whether or not parsing succeeded, so on success objectOutlines has
                    // exactly one entry per input path, in input order.
                    objectOutlines.Add(objectOutline);
                    // 作業ファイルを削除して次のファイルへ
                    DeleteFile(filePath);
                }
                return true;
            }
            catch
            {
                // Any exception during folder creation, export or parsing gives false with no
                // code; outlines added before the exception remain in the list.
                return false;
            }
            finally
            {
                // Runs on every exit, including the early false returns, so the numbered work
                // folders do not accumulate between calls.
                DeleteFolder(tagFileDownloadPath);
            }
        }

        /// <summary>
        /// ワークスペースフォルダ名が変更されているかチェックする
        /// </summary>
        /// <param name="objectID">フォルダオブジェクトのID</param>
        /// <param name="folderName">フォルダフルパス（フォルダ名と親オブジェクトのフルパスを取得するのに必要）</param>
        /// <param name="isRenamed">リネームされているか否か：リネームされている時 TRUE / されていない時 FALSE</param>
        /// <returns>処理結果 成功時はSUCCESS / 失敗時はエラー</returns>
        public uint IsRenamedFolder(long objectID, string folderName, out bool isRenamed)
        {
            uint returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.CHECK_RENAMED_FAILED;
            // isRenamed stays false when the connection check fails or an exception occurs before
            // the repository query.
            isRenamed = false;
            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                if (false == cServMgr.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID,
                        out returnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return returnCode;
                }

                using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(
                    cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                {
                    // フォルダ名が変更されているかチェック
                    returnCode = repo.IsRenamedFolder(objectID, folderName, out isRenamed);
                }
            }
            catch (Exception)
            {
                // Exceptions in the folder methods report FOLDER_ACCESS_FAILED rather than the
                // DATA_ACCESS_FAILED used by the object methods.
                returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.FOLDER_ACCESS_FAILED;
            }

            return returnCode;
        }

        /// <summary>
        /// フォルダ名を変更する（もしくは変更情報を更新する）
        /// </summary>
        /// <param name="folderObjectID">フォルダオブジェクトのID（フォルダ名を変更するのに必要）</param>
        /// <param name="revision">フォルダ名を変更するリビジョン（フォルダ名を変更するのに必要）</param>
        /// <param name="newName">変更後のフォルダ名</param>
        /// <returns>処理結果 成功時はSUCCESS / 失敗時はエラー</returns>
        public uint RenameFolder(long folderObjectID, long revision, string newName)
        {
            uint returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.RENAME_FAILED;
            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                if (false == cServMgr.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID,
                        out returnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return returnCode;
                }

                using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(
                    cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                {
                    // フォルダ名を変更する
                    returnCode = repo.RenameFolder(folderObjectID, revision, newName);
                }
            }
            catch (Exception)
            {
                // As in IsRenamedFolder, any exception becomes FOLDER_ACCESS_FAILED.
                returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.FOLDER_ACCESS_FAILED;
            }

            return returnCode;
        }

        /// <summary>
        /// 指定したリビジョンでのフォルダ名を取得する
        /// </summary>
        /// <param name="folderObjectID">取得対象のフォルダのID</param>
        /// <param name="revision">取得対象のリビジョン</param>
        /// <param name="folderName">指定したリビジョンで最後に変更された名前</param>
        /// <returns>処理結果 成功時はSUCCESS / 失敗時はエラー</returns>
        public uint GetFolderNameAtRevision(long folderObjectID, long revision, out string folderName)
        {
            uint returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.GET_RENAMED_FOLDER_NAME_FAILED;
            // folderName is empty, not null, when the connection check fails or an exception
            // occurs before the repository sets it.
            folderName = string.Empty;
            try
            {
                DBService.DBServiceManager cServMgr = new DBService.DBServiceManager();
                if (false == cServMgr.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID,
                        out returnCode, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT))
                {
                    return returnCode;
                }

                using (DBServiceRepository.ObjectModelRepository repo = new DBServiceRepository.ObjectModelRepository(
                    cServMgr.GetConnection(m_uiPostgrePort, m_uiRepositoryID, Const.DBConst.DB_ACSES_CNCT_MSEC_TIME_DEFAULT)))
                {
                    // 指定したリビジョンでのフォルダ名を取得する
                    returnCode = repo.GetFolderNameAtRevision(folderObjectID, revision, out folderName);
                }
            }
            catch (Exception)
            {
                // Exceptions are reported as FOLDER_ACCESS_FAILED, like the other folder methods.
                returnCode = (uint)ServerConst.ServerConst.LOGIC_RESULTCD.FOLDER_ACCESS_FAILED;
            }

            return returnCode;
        }
    }
}
