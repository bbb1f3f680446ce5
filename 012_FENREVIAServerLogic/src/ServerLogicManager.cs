/*
 * Reads and converts repository object records between the client-side ObjectDetail tree and the
 * database ObjectModel and outline models, and compares two objects for a likely duplicate. The
 * list converter walks the ObjectDetail tree depth first and recurses for children. It calls the
 * single-object converter for each node, and that converter draws temporary IDs from the shared
 * m_lTempObjectID counter for deleted items. Both converters append to the same caller-owned model
 * and status lists, so any failure clears the whole result. GetAllObjectOutline opens a checked
 * database connection, builds root outlines with their children to a fixed depth, and then returns
 * the active custom tags ordered by tag ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiroMex.Def.common;
using MiroMex.DataModel;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using Def = MiroMex.Def;

namespace FENREVIAServerLogic
{
    public partial class ServerLogicManager : IDisposable
    {
        //ユーザーが勝手に付けてしまう、似たような名前の属性をチェックする
        /// <summary>
        ///     属性名重複チェック
        /// </summary>
        /// <param name="objDropDetail"></param>
        /// <param name="objCheckDetail"></param>
        public bool CheckSameObject(ObjectDetail objDropDetail,
            ObjectDetail objCheckDetail)
        {
            // bRet stays false throughout, so the only true result comes from the relative-path
            // comparison further down.
            var bRet = false;

            var strDropExtention = string.Empty;
            var strCheckExtention = string.Empty;

            // Extensions are lowercased so that case is ignored; "a.TXT" and "b.txt" both yield
            // ".txt" and pass the check below.
            if (objDropDetail.ObjectFileName != string.Empty)
            {
                strDropExtention =
                    System.IO.Path.GetExtension(objDropDetail.ObjectFileName).ToLower();
            }
            if (objCheckDetail.ObjectFileName != string.Empty)
            {
                strCheckExtention =
                    System.IO.Path.GetExtension(objCheckDetail.ObjectFileName).ToLower();
            }

            // The extension mismatch decides the result only when both files have an extension; if
            // one side has none, the check falls through to the path comparison.
            if (strDropExtention != string.Empty &&
                strCheckExtention != string.Empty)
            {
                if (strDropExtention != strCheckExtention)
                {
                    return bRet;
                }
            }

            // When both objects carry a non-empty relative path, the result is decided here. The
            // comparison is an exact, case-sensitive string equality: equal paths give true and
            // anything else gives false.
            if (objCheckDetail.ObjectRelativePath != null &&
                objCheckDetail.ObjectRelativePath != string.Empty &&
                objDropDetail.ObjectRelativePath != null &&
                objDropDetail.ObjectRelativePath != string.Empty)
            {
                if (objCheckDetail.ObjectRelativePath ==
                    objDropDetail.ObjectRelativePath)
                {
                    return true;
                }

                return false;
            }
            // No branch from here on returns true; a missing OriginalEditInfo path or
            // BaseObjectFilePath ends the check early with false.
            if (objDropDetail.ObjectID <= 0)
            {
                if (objDropDetail.OriginalEditInfo != null)
                {
                    if (objDropDetail.OriginalEditInfo.ObjectItem.
                        ObjectRelativePath == null ||
                        objDropDetail.OriginalEditInfo.ObjectItem.
                            ObjectRelativePath == string.Empty)
                    {
                        return bRet;
                    }

                    objDropDetail.OriginalEditInfo.ObjectItem.
                        ObjectRelativePath.ToLower().
                        Split('\\');
                }
                else
                {
                    if (objDropDetail.BaseObjectFilePath == null ||
                        objDropDetail.BaseObjectFilePath == string.Empty)
                    {
                        return bRet;
                    }

                    objDropDetail.BaseObjectFilePath.ToLower().Split('\\');
                }
            }
            else
            {
                if (objDropDetail.ObjectRelativePath != null)
                    objDropDetail.ObjectRelativePath.ToLower().Split('\\');
            }

            if (objCheckDetail.ObjectID <= 0)
            {
                if (objCheckDetail.OriginalEditInfo != null)
                {
                    if (objCheckDetail.OriginalEditInfo.ObjectItem.
                        ObjectRelativePath == null ||
                        objCheckDetail.OriginalEditInfo.ObjectItem.
                            ObjectRelativePath == string.Empty)
                    {
                        return bRet;
                    }

                    objCheckDetail.OriginalEditInfo.ObjectItem.ObjectRelativePath.
                        ToLower().Split('\\');
                }
                else
                {
                    if (objCheckDetail.BaseObjectFilePath == null ||
                        objCheckDetail.BaseObjectFilePath == string.Empty)
                    {
                        return bRet;
                    }

                    objCheckDetail.BaseObjectFilePath.ToLower().Split('\\');
                }
            }
            else
            {
                if (objCheckDetail.ObjectRelativePath != null)
                    objCheckDetail.ObjectRelativePath.ToLower().Split('\\');
            }

            return bRet;
        }

        /// <summary>
        ///     ObjectDetailリストをObjectModelリストに変換する
        /// </summary>
        /// <param name="objDetailList">オブジェクト情報</param>
        /// <param name="lParentID">親オブジェクトID</param>
        /// <param name="mng">DBScAライブラリマネージャー</param>
        /// <param name="objModelList">OUT:オブジェクトモデルリスト</param>
        /// <param name="lObjStatusList">OUT:オブジェクトの状態を示すリスト</param>
        /// <param name="uiReturnCode">OUT:リターンコード</param>
        /// <returns>成否（true：成功、false：失敗）</returns>
        private bool ConvertObjectDetailToObjectModelList(List<ObjectDetail> objDetailList,
            long lParentID, DBServiceManager mng,
            ref ObjectModelRepository repo,
            ref List<ObjectModel> objModelList, ref List<long> lObjStatusList, out uint uiReturnCode)
        {
            // NORMAL is only the starting value; every repository call and recursive call below
            // overwrites uiReturnCode with its own result.
            uiReturnCode = (uint)Def.common.ERETURN_CODE.NORMAL;
            // An empty list counts as an error, so callers must recurse only when children exist,
            // as the check on ObjectOutlineChildren below does.
            if (objDetailList == null || 0 >= objDetailList.Count)
            {
                uiReturnCode = (uint)Def.common.ERETURN_CODE.CONVERT_OBJLIST_ERR;
                return false;
            }
            if (mng == null)
            {
                uiReturnCode = (uint)Def.common.ERETURN_CODE.CONVERT_OBJLIST_ERR;
                return false;
            }

            ObjectModel objModel = null;
            // objList gathers one node's children for the recursive call; each call level has its
            // own instance, so clearing it after a child call returns is harmless.
            List<ObjectDetail> objList = new List<ObjectDetail>();
            bool bRes = true;

            // lPosition is local to each call, so positions restart at 0 under every parent.
            long lPosition = 0;

            //対象の親フォルダの配下にある子どもを取得する
            List<ObjectModel> lstChild = null;

            //対象の子どもオブジェクトモデル
            ObjectModel omChild = null;

            // nFindIndex marks where in lstChild the next scan for deleted siblings begins; it
            // moves just past each matched child.
            int nFindIndex = 0;
            int nTmpIndex = 0;
            // The parent's stored children are loaded once per call, so that deleted ones can be
            // re-inserted among the new ordering below.
            bRes = repo.FindChildren(lParentID, true, out lstChild, out uiReturnCode);
            if (bRes == false)
            {
                return false;
            }

            try
            {
                foreach (var obj in objDetailList)
                {
                    // At the root level (parent 0) no stored children are matched and no deleted
                    // siblings are re-inserted.
                    if (0 != lParentID)
                    {
                        // Items marked TYPE_DELETE get a temporary ID in the converter and have no
                        // stored record to locate, so they skip the matching step.
                        if (MiroMex.DataModel.ESVNSTATUS.TYPE_DELETE != obj.ObjectStatus)
                        {
                            bRes = repo.FindById(obj.ObjectID, out omChild, out uiReturnCode);
                            if (bRes == false)
                            {
                                return false;
                            }

                            // List.IndexOf matches by Equals; a child that is not found among the
                            // stored children aborts the whole conversion with
                            // CONVERT_OBJLIST_ERR.
                            nTmpIndex = lstChild.IndexOf(omChild);
                            if (nTmpIndex == -1)
                            {
                                uiReturnCode = (uint)Def.common.ERETURN_CODE.CONVERT_OBJLIST_ERR;
                                return false;
                            }
                            //削除前の位置から現在差し込む位置までの削除オブジェクトを差し込む
                            for (int i = nFindIndex; i < nTmpIndex; i++)
                            {
                                // Example: stored children [A, X(deleted), B] and details [A, B].
                                // A is found at 0, the scan 0..-1 adds nothing, and A gets
                                // position 0. B is found at 2, the scan 1..1 re-adds X at position
                                // 1 with NORMAL status, and B gets position 2.
                                if ((int)EDEL_FLG.ON == lstChild[i].DelFlg)
                                {
                                    lstChild[i].Position = lPosition;
                                    objModelList.Add(lstChild[i]);
                                    lObjStatusList.Add((long)MiroMex.Def.common.ESVNSTATUS.NORMAL);
                                    lPosition++;
                                }
                            }
                            nFindIndex = nTmpIndex + 1;
                        }
                    }
                    bRes = ConvertObjectDetailToObjectModel(obj, lParentID, lPosition,
                        out objModel, out uiReturnCode);
                    if (bRes == false)
                    {
                        // The lists are shared through every recursion level, so clearing them
                        // discards the models built for all levels, not only this one.
                        objModelList.Clear();
                        lObjStatusList.Clear();
                        return false;
                    }
                    objModelList.Add(objModel);
                    // lObjStatusList is kept index-parallel to objModelList, one status per model.
                    lObjStatusList.Add((long)obj.ObjectStatus);

                    //ルートのオブジェクトはPostgreDBで保存しない
                    if (0 != lParentID)
                    {
                        // Root-level objects are not stored in PostgreSQL, so their position
                        // counter is never advanced.
                        lPosition++;
                    }

                    //子がいたらコンバートする
                    if (obj.ObjectOutlineChildren != null &&
                        0 < obj.ObjectOutlineChildren.Count)
                    {
                        // Children are converted with the new model's ObjectID as their parent;
                        // for a deleted item, that is the temporary ID just assigned.
                        objList.Clear();
                        foreach (var obj2 in obj.ObjectOutlineChildren)
                        {
                            // The cast throws if a child is not an ObjectDetail, and the catch
                            // below then reports OCT_EXCEPTION.
                            objList.Add((ObjectDetail)obj2);
                        }
                        bRes = ConvertObjectDetailToObjectModelList(objList, objModel.ObjectID,
                            mng, ref repo,
                            ref objModelList, ref lObjStatusList, out uiReturnCode);

                        if (bRes == false)
                        {
                            objModelList.Clear();
                            lObjStatusList.Clear();
                            return false;
                        }
                    }
                }

            }
            catch
            {
                // The lists are not cleared on this path, so they may hold partial results when an
                // exception occurs.
                uiReturnCode = (uint)Def.common.ERETURN_CODE.OCT_EXCEPTION;
                return false;
            }

            return bRes;
        }

        /// <summary>
        ///     ObjectDetailをObjectModelに変換する
        /// </summary>
        /// <param name="objDetail">オブジェクト情報</param>
        /// <param name="lParentID">親オブジェクトID</param>
        /// <param name="objModel">OUT:オブジェクトモデル</param>
        /// <param name="uiReturnCode">OUT:リターンコード</param>
        /// <returns>成否（true：成功、false：失敗）</returns>
        private bool ConvertObjectDetailToObjectModel(ObjectDetail objDetail,
            long lParentID, long lPosition, out ObjectModel objModel, out uint uiReturnCode)
        {
            uiReturnCode = (uint)Def.common.ERETURN_CODE.NORMAL;

            UseTagDetailModel useTagDetailModel = null;
            RelationItemsModel relationModel = null;
            FeatureModel feaModel = null;
            FeatureDetailModel feaD = null;
            bool bRes = true;

            try
            {
                objModel = new ObjectModel();
                if (MiroMex.DataModel.ESVNSTATUS.TYPE_DELETE == objDetail.ObjectStatus)
                {
                    // m_lTempObjectID is instance state shared by all conversions; each deleted
                    // item uses the current value and advances it by one.
                    objModel.ObjectID = m_lTempObjectID;
                    m_lTempObjectID++;
                }
                else
                {
                    objModel.ObjectID = objDetail.ObjectID;
                }
                // The '/' and ':' in these custom formats are replaced by the current culture's
                // date and time separators.
                objModel.RegistratedDate = objDetail.RegistratedDateTime.ToString("yyyy/MM/dd");
                objModel.RegistratedTime = objDetail.RegistratedDateTime.ToString("HH:mm:ss");
                objModel.TagFileVersion = objDetail.TagFileVersion;
                objModel.TagFileCreatedDate = objDetail.TagFileCreateDateTime.ToString("yyyy/MM/dd");
                objModel.TagFileCreatedTime = objDetail.TagFileCreateDateTime.ToString("HH:mm:ss");
                objModel.TagFileModifiedDate = objDetail.TagFileModifiedDateTime.ToString("yyyy/MM/dd");
                objModel.TagFileModifiedTime = objDetail.TagFileModifiedDateTime.ToString("HH:mm:ss");
                objModel.Language = objDetail.Language;
                objModel.ObjectName = objDetail.ObjectName;
                objModel.ObjectType = objDetail.ObjectType;
                objModel.ObjectSupportModel = objDetail.ObjectSupportModel;
                objModel.ObjectVersion = objDetail.ObjectVersion;
                objModel.ObjectCreatedDate = objDetail.ObjectCreatedDateTime.ToString("yyyy/MM/dd");
                objModel.ObjectCreatedTime = objDetail.ObjectCreatedDateTime.ToString("HH:mm:ss");
                objModel.ObjectModifiedDate = objDetail.ObjectModifiedDateTime.ToString("yyyy/MM/dd");
                objModel.ObjectModifiedTime = objDetail.ObjectModifiedDateTime.ToString("HH:mm:ss");
                objModel.ObjectFileName = objDetail.ObjectFileName;
                objModel.ObjectFileSize = objDetail.ObjectFileSize;
                objModel.Creator = objDetail.Creator;
                objModel.Remarks = objDetail.Remarks;
                objModel.ObjectRelativePath = objDetail.ObjectRelativePath;
                objModel.FileConfiguration = (long)objDetail.FileConfiguration;
                objModel.BranchParentObjectID = objDetail.BranchParentObjectID;
                objModel.BranchParentRevision = objDetail.BranchParentRevision;
                objModel.BranchRootObjectID = objDetail.BranchRootObjectID;
                objModel.AddedRevision = objDetail.AddedRevision;
                objModel.DeletedRevision = objDetail.DeletedRevision;
                objModel.ObjectSubType = objDetail.ObjectSubType;

                // Only an exact empty string is replaced by TAG_SPEC_VERSION; a null value is
                // copied as null.
                if (string.Empty == objDetail.TagSpecVersion)
                {
                    objModel.TagSpecVersion = TAG_SPEC_VERSION;
                }
                else
                {
                    objModel.TagSpecVersion = objDetail.TagSpecVersion;
                }

                if (objDetail.DeletedFlg)
                {
                    objModel.DelFlg = (int)EDEL_FLG.ON; //削除フラグが立っている
                }
                else
                {
                    objModel.DelFlg = (int)EDEL_FLG.OFF; //削除フラグが立っていない
                }

                // ParentObjectID and Position come from the caller, which decides the sibling
                // order.
                objModel.ParentObjectID = lParentID;
                objModel.Position = lPosition;

                //使用Tag情報
                objModel.UseTagDetailModels = new List<UseTagDetailModel>();
                // Tag rows use objDetail.ObjectID rather than objModel.ObjectID.
                if (objDetail.UseTagDetail != null && 0 < objDetail.UseTagDetail.Count)
                {
                    foreach (var useTag in objDetail.UseTagDetail)
                    {
                        useTagDetailModel = new UseTagDetailModel();
                        useTagDetailModel.ObjectID = objDetail.ObjectID;
                        useTagDetailModel.TagID = useTag.TagID;
                        useTagDetailModel.UpdateDate = useTag.UpdateDate;
                        useTagDetailModel.UpdateTime = useTag.UpdateTime;
                        objModel.UseTagDetailModels.Add(useTagDetailModel);
                    }
                }

                // SubIDs run on across the three relation kinds. With 2 outline entries, 3 URLs
                // and 1 image, the SubIDs are 1-2, then 3-5, then 6.
                int nSubId = 1;

                //変更履歴情報詳細
                objModel.RelationItemsModels = new List<RelationItemsModel>();
                if (objDetail.OutLine != null && 0 < objDetail.OutLine.Count)
                {
                    for (int i = 0; i < objDetail.OutLine.Count; i++)
                    {
                        relationModel = new RelationItemsModel();
                        relationModel.ObjectID = objDetail.ObjectID;
                        relationModel.SubID = nSubId + i;
                        // Each outline line becomes one CHANGE_HISTORY row whose text goes in Data
                        // and whose FilePath is empty.
                        relationModel.DataType = (long)ERelationItemsType.CHANGE_HISTORY;
                        relationModel.Data = objDetail.OutLine[i];
                        relationModel.FilePath = "";
                        relationModel.Comment = "";
                        objModel.RelationItemsModels.Add(relationModel);
                    }
                    nSubId += objDetail.OutLine.Count;
                }

                //参照先情報詳細
                if (objDetail.URL != null && 0 < objDetail.URL.Count)
                {
                    for (int i = 0; i < objDetail.URL.Count; i++)
                    {
                        relationModel = new RelationItemsModel();
                        relationModel.ObjectID = objDetail.ObjectID;
                        relationModel.SubID = nSubId + i;
                        relationModel.DataType = (long)ERelationItemsType.URL;
                        relationModel.Data = objDetail.URL[i];
                        relationModel.FilePath = "";
                        relationModel.Comment = "";
                        objModel.RelationItemsModels.Add(relationModel);
                    }
                    // nSubId is not advanced after the image block, so images are the last
                    // relation kind numbered.
                    nSubId += objDetail.URL.Count;
                }

                //画像ファイル
                if (objDetail.ImageNameList != null && 0 < objDetail.ImageNameList.Count)
                {
                    for (int i = 0; i < objDetail.ImageNameList.Count; i++)
                    {
                        relationModel = new RelationItemsModel();
                        relationModel.ObjectID = objDetail.ObjectID;
                        relationModel.SubID = nSubId + i;
                        relationModel.DataType = (long)ERelationItemsType.IMAGE;
                        relationModel.Data = "";
                        relationModel.FilePath = objDetail.ImageNameList[i];
                        // Image is read at the same index as ImageNameList, so it must have at
                        // least as many entries. Otherwise the exception is caught and the
                        // conversion fails with OCT_EXCEPTION.
                        relationModel.ImageData = objDetail.Image[i];
                        relationModel.Comment = "";
                        objModel.RelationItemsModels.Add(relationModel);
                    }
                }

                //可変情報
                objModel.FeatureModels = new List<FeatureModel>();
                if (objDetail.Feature != null && 0 < objDetail.Feature.Count)
                {
                    foreach (var feature in objDetail.Feature)
                    {
                        feaModel = new FeatureModel();
                        feaModel.FeatureName = feature.FeatureName;
                        feaModel.Category = feature.Category;
                        feaModel.DataType = feature.DataType;

                        //ファイル名のときはデータを空にしファイル名をセットする
                        if (EDATA_TYPE.ICON == feaModel.DataType ||
                            EDATA_TYPE.IMAGE == feaModel.DataType ||
                            EDATA_TYPE.MOVIE == feaModel.DataType)
                        {
                            feaModel.Data = string.Empty;
                            feaModel.FilePath = feature.Data;
                        }
                        else
                        {
                            feaModel.Data = feature.Data;
                            feaModel.FilePath = string.Empty;
                        }
                        // Every alignment maps to a number, and unrecognized values become
                        // UNKNOWN, so Align is never left unset.
                        switch (feature.Align)
                        {
                            case EFEATURE_ALIGN.VERTICAL:
                                feaModel.Align = (long)EFEATURE_ALIGN_NO.VERTICAL;      //NULL不可対応
                                break;
                            case EFEATURE_ALIGN.HORIZONTAL:
                                feaModel.Align = (long)EFEATURE_ALIGN_NO.HORIZONTAL;    //NULL不可対応
                                break;
                            default:
                                feaModel.Align = (long)EFEATURE_ALIGN_NO.UNKNOWN;       //NULL不可対応
                                break;
                        }
                        feaModel.Comment = feature.Comment;
                        feaModel.Unit = feature.Unit;

                        //変更履歴以外の場合はFeatureModelリストに登録
                        if (EFEATURE_CATEGOLY.DETAIL != feature.Category)
                        {
                            // SubID equals the list count before the add, so SubIDs stay
                            // consecutive from 0 and match list indexes.
                            feaModel.SubID = objModel.FeatureModels.Count;
                            objModel.FeatureModels.Add(feaModel);
                        }

                        //可変情報詳細
                        if (feature.FeatureDetailList != null)
                        {
                            FeatureDetail featureDetail = null;
                            for (int idx = 0; idx < feature.FeatureDetailList.Count; idx++)
                            {
                                // For the DETAIL category, detail 0 fills the model built above,
                                // which keeps FeatureName and Category; later details, and all
                                // details of other categories, get a fresh model that has only the
                                // fields set below.
                                if (EFEATURE_CATEGOLY.DETAIL == feature.Category)
                                {
                                    if (0 < idx)
                                    {
                                        feaModel = new FeatureModel();
                                    }
                                }
                                else
                                {
                                    feaModel = new FeatureModel();
                                }

                                featureDetail = feature.FeatureDetailList[idx];
                                // Example: an empty list plus one non-DETAIL feature with two
                                // details gives SubIDs 0 (the feature), 1 and 2. A DETAIL feature
                                // with two details gives only 0 and 1.
                                feaModel.SubID = objModel.FeatureModels.Count;

                                // featureDetail.StructElemsのNullチェック
                                if (featureDetail.StructElems != null &&
                                    0 < featureDetail.StructElems.Count)
                                {
                                    feaModel.DataType = featureDetail.DataType;
                                    feaModel.Data = string.Empty;
                                    feaModel.Unit = string.Empty;
                                    feaModel.Comment = featureDetail.Comment;
                                    switch (featureDetail.Align)
                                    {
                                        case EFEATURE_ALIGN.VERTICAL:
                                            feaModel.Align = (long)EFEATURE_ALIGN_NO.VERTICAL;      //NULL不可対応
                                            break;
                                        case EFEATURE_ALIGN.HORIZONTAL:
                                            feaModel.Align = (long)EFEATURE_ALIGN_NO.HORIZONTAL;    //NULL不可対応
                                            break;
                                        default:
                                            feaModel.Align = (long)EFEATURE_ALIGN_NO.UNKNOWN;       //NULL不可対応
                                            break;
                                    }
                                    feaModel.FeatureDetailModels = new List<FeatureDetailModel>();

                                    // nullチェック
                                    if (featureDetail.StructElems == null)
                                    {
                                        uiReturnCode = (uint)Def.common.ERETURN_CODE.CONVERT_OBJLIST_ERR;
                                        return false;
                                    }
                                    if (0 == featureDetail.StructElems.Count)
                                    {
                                        uiReturnCode = (uint)Def.common.ERETURN_CODE.CONVERT_OBJLIST_ERR;
                                        return false;
                                    }

                                    // FeatureDetailID restarts at 1 for each detail entry,
                                    // numbering its struct elements 1, 2, 3 and so on.
                                    long nStructDetailId = 0;

                                    //構造情報のData値
                                    foreach (var structdata in featureDetail.StructElems)
                                    {
                                        feaD = new FeatureDetailModel();
                                        nStructDetailId++;

                                        //ファイル名のときはデータを空にしファイル名をセットする
                                        if (EDATA_TYPE.ICON == structdata.DataType ||
                                            EDATA_TYPE.IMAGE == structdata.DataType ||
                                            EDATA_TYPE.MOVIE == structdata.DataType)
                                        {
                                            feaD.Data = string.Empty;
                                            feaD.FilePath = structdata.Data;
                                        }
                                        else
                                        {
                                            feaD.Data = structdata.Data;
                                            feaD.FilePath = string.Empty;
                                        }

                                        feaD.StructElementModel = new StructElementModel();
                                        feaD.StructElementModel.DataType = structdata.DataType;
                                        feaD.StructElementModel.Unit = structdata.Unit;
                                        feaD.StructElementModel.Comment = structdata.Comment;
                                        // Each struct row carries its owning model's SubID, which
                                        // links it back to that FeatureModel.
                                        feaD.SubID = feaModel.SubID;
                                        feaD.FeatureDetailID = nStructDetailId;
                                        feaModel.FeatureDetailModels.Add(feaD);
                                    }
                                }
                                else
                                {
                                    // A detail without struct elements becomes a plain scalar row,
                                    // handled the same way as a top-level feature.
                                    feaModel.DataType = featureDetail.DataType;

                                    //ファイル名のときはデータを空にしファイル名をセットする
                                    if (EDATA_TYPE.ICON == feaModel.DataType ||
                                        EDATA_TYPE.IMAGE == feaModel.DataType ||
                                        EDATA_TYPE.MOVIE == feaModel.DataType)
                                    {
                                        feaModel.Data = string.Empty;
                                        feaModel.FilePath = featureDetail.Data;
                                    }
                                    else
                                    {
                                        feaModel.Data = featureDetail.Data;
                                        feaModel.FilePath = string.Empty;
                                    }
                                    feaModel.Unit = featureDetail.Unit;
                                    feaModel.Comment = featureDetail.Comment;
                                    // FeatureDetailModels is explicitly null here, not an empty
                                    // list, for scalar rows.
                                    feaModel.FeatureDetailModels = null;
                                    switch (featureDetail.Align)
                                    {
                                        case EFEATURE_ALIGN.VERTICAL:
                                            feaModel.Align = (long)EFEATURE_ALIGN_NO.VERTICAL;      //NULL不可対応
                                            break;
                                        case EFEATURE_ALIGN.HORIZONTAL:
                                            feaModel.Align = (long)EFEATURE_ALIGN_NO.HORIZONTAL;    //NULL不可対応
                                            break;
                                        default:
                                            feaModel.Align = (long)EFEATURE_ALIGN_NO.UNKNOWN;       //NULL不可対応
                                            break;
                                    }
                                }

                                objModel.FeatureModels.Add(feaModel);
                            }
                        }
                    }
                }
            }
            catch
            {
                // On any exception the partly built model is discarded, so callers get null
                // together with OCT_EXCEPTION.
                objModel = null;
                uiReturnCode = (uint)Def.common.ERETURN_CODE.OCT_EXCEPTION;
                return false;
            }
            return bRes;
        }

        /// <summary>
        ///     リポジトリ内から全オブジェクトアウトラインを取得する
        /// </summary>
        /// <param name="bDelObjFlg">オブジェクトアウトライン削除フラグ</param>
        /// <param name="bReadOnlyFolderFlg">「ReadOnly Folder」ノード取得フラグ</param>
        /// <param name="objOutlineList">OUT:オブジェクトアウトラインリスト</param>
        /// <param name="userDefinedTagList">OUT:カスタムタグリスト</param>
        /// <param name="uiReturnCode">OUT:リターンコード</param>
        /// <returns>成否（true：成功、false：失敗）</returns>
        public bool GetAllObjectOutline(bool bDelObjFlg, bool bReadOnlyFolderFlg,
            out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            // Passing null for the hidden-folder set means folders of the two hidden types are
            // skipped entirely rather than recorded.
            return GetAllObjectOutline(bDelObjFlg, bReadOnlyFolderFlg, null,
                out objOutlineList, out userDefinedTagList, out uiReturnCode);
        }

        /// <summary>
        ///     リポジトリ内から全オブジェクトアウトラインを取得する
        ///     表示されないフォルダの配下フォルダもIDを保持する
        /// </summary>
        /// <param name="bDelObjFlg">オブジェクトアウトライン削除フラグ</param>
        /// <param name="bReadOnlyFolderFlg">「ReadOnly Folder」ノード取得フラグ</param>
        /// <param name="idNotShowSet">画面に表示していないフォルダのIDリスト</param>
        /// <param name="objOutlineList">OUT:オブジェクトアウトラインリスト</param>
        /// <param name="userDefinedTagList">OUT:カスタムタグリスト</param>
        /// <param name="uiReturnCode">OUT:リターンコード</param>
        /// <returns>成否（true：成功、false：失敗）</returns>
        public bool GetAllObjectOutline(bool bDelObjFlg, bool bReadOnlyFolderFlg, HashSet<long> idNotShowSet,
            out List<ObjectDetail> objOutlineList, out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            uiReturnCode = (uint)Def.common.ERETURN_CODE.NORMAL;

            // The out lists are created before any work, so callers get empty lists rather than
            // null even when the method fails.
            objOutlineList = new List<ObjectDetail>();
            userDefinedTagList = new List<UserDefinedTag>();

            bool bRes = true;

            //オブジェクトアウトラインリスト
            var lObj = new List<ObjectOutlineModel>();

            ObjectDetail objDetail = null;

            var arTagModels = new List<UserDefinedTagModel>();
            UserDefinedTag userDefinedTag;

            try
            {
                var dbService = new DBServiceManager();

                //データベースへの接続確認
                if (!dbService.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID,
                    out uiReturnCode, uint.MaxValue))
                {
                    return false;
                }

                // Each repository opens its own connection and is disposed by its using block
                // before the next one is opened.
                using (var repository = new ObjectOutlineModelRepository(
                    dbService.GetConnection(m_uiPostgrePort, m_uiRepositoryID,
                        uint.MaxValue)))
                {
                    //SQL発行
                    bRes = repository.FindAll(bDelObjFlg, out lObj, out uiReturnCode);
                    if (!bRes)
                    {
                        return false;
                    }

                    foreach (ObjectOutlineModel objOutlineModel in lObj)
                    {
                        // Only root objects (parent 0) are converted here; their descendants are
                        // found by GetChildObjectOutline in the same flat lObj list.
                        if (0 == objOutlineModel.ParentObjectID) //ルートオブジェクト
                        {
                            bRes = ConvertObjectOutlineModelToObjectOutline(
                                objOutlineModel, out objDetail, out uiReturnCode);
                            if (bRes == false)
                            {
                                return false;
                            }

                            // When bReadOnlyFolderFlg is true, these folder types are treated like
                            // any other root and added to the output.
                            if (!bReadOnlyFolderFlg)
                            {
                                //フォルダタイプなら、フォルダに格納されているオブジェクトを取る
                                if ("ReadOnly Folder" == objDetail.ObjectType ||
                                    "iQ Monozukuri Folder" == objDetail.ObjectType)
                                {
                                    // The hidden folder itself is never added to objOutlineList;
                                    // when a set is given, its ID is recorded and the set-taking
                                    // child lookup is called before skipping the folder.
                                    if (idNotShowSet == null)
                                    {
                                        continue;
                                    }
                                    idNotShowSet.Add(objDetail.ObjectID);
                                    bRes = GetChildObjectOutline(objDetail, lObj, bDelObjFlg, (int)EGET_DEPTH.TWO, idNotShowSet, out uiReturnCode);
                                    if (bRes == false)
                                    {
                                        return false;
                                    }
                                    continue;
                                }
                            }

                            //子もいっしょに取ってくる
                            //深さは2までにしておく
                            bRes = GetChildObjectOutline(objDetail, lObj,
                                bDelObjFlg, (int)EGET_DEPTH.TWO, out uiReturnCode);
                            if (bRes == false)
                            {
                                return false;
                            }
                            // A root is added only after its children convert successfully, so a
                            // failure leaves no half-built root in the list.
                            objOutlineList.Add(objDetail);
                        }
                    }
                }

                List<UserDefinedTag> lSortedList = new List<UserDefinedTag>();

                using (var repository = new UserDefinedTagModelRepository(
                    dbService.GetConnection(m_uiPostgrePort, m_uiRepositoryID,
                        uint.MaxValue)))
                {
                    // Only active tags are read, and each is returned with DelFlg set to false.
                    bRes = repository.FindActiveAll(out arTagModels, out uiReturnCode);
                    if (!bRes)
                    {
                        return false;
                    }
                    foreach (UserDefinedTagModel arTag in arTagModels)
                    {
                        userDefinedTag = new UserDefinedTag()
                        {
                            TagID = arTag.TagID,
                            TagName = arTag.TagName,
                            TagColorR = arTag.TagColor_R,
                            TagColorG = arTag.TagColor_G,
                            TagColorB = arTag.TagColor_B,
                            DelFlg  = false
                        };

                        lSortedList.Add(userDefinedTag);
                    }
                }

                //タグID順にソートする
                //見つかった数
                var count = 0;
                // This orders the tags by TagID with a counting scan rather than a sort call.
                if (lSortedList != null && lSortedList.Count() > 0)
                {
                    //ソートする対象に何か入っていて
                    count = 0;
                    var sortTargetNum = 0;
                    // Each pass adds the first tag whose TagID equals sortTargetNum, then raises
                    // the target by one, stopping once as many tags have been added as were read.
                    // Example: IDs 3, 1, 2 → target 0 finds nothing, then 1, 2 and 3 are added,
                    // and the count of 3 ends the loop.
                    while (count != lSortedList.Count())
                    {
                        foreach (var tag in lSortedList)
                        {
                            if (tag.TagID == sortTargetNum)
                            {
                                userDefinedTagList.Add(tag);
                                count++;
                                break;
                            }
                        }
                        sortTargetNum++;
                    }
                }

            }
            catch
            {
                // Any exception, including one from the connection or the repositories, is
                // reported as OCT_EXCEPTION, and the out lists may hold partial results.
                uiReturnCode = (uint)Def.common.ERETURN_CODE.OCT_EXCEPTION;
                return false;
            }

            // bRes here holds the result of the tag query, because every earlier failure has
            // already returned.
            return bRes;
        }
    }
}
