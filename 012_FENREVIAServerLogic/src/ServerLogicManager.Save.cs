using System;
using System.Collections.Generic;
using System.Linq;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using MiroMex.DataModel;
using MiroMex.Def.common;

namespace FENREVIAServerLogic
{
    /// <summary>
    /// オブジェクト登録（WCFサービスのSaveObjects/SaveObjectから呼ばれる）
    /// </summary>
    public partial class ServerLogicManager : IDisposable
    {
        /// <summary>
        /// オブジェクトツリーを登録する：未登録（ObjectIDが0以下）のオブジェクトを追加した後、
        /// ConvertObjectDetailToObjectModelListで並び（削除済みの兄弟を含む）を組み直して保存する
        /// </summary>
        public bool SaveObjects(List<ObjectDetail> objDetailList, long lParentID, out long lNewRootObjectID,
                                out List<UserDefinedTag> userDefinedTagList, out uint uiReturnCode)
        {
            // Out values are set first, so every early return gives a root ID of 0 and an empty
            // tag list.
            lNewRootObjectID = 0;
            userDefinedTagList = new List<UserDefinedTag>();
            uint uiRollback;
            var models = new List<ObjectModel>();
            var statuses = new List<long>();
            try
            {
                var mng = new DBServiceManager();
                if (!mng.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out uiReturnCode, uint.MaxValue))
                {
                    return false;
                }
                var repo = new ObjectModelRepository(mng.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue));
                // The using block disposes the repository on every return inside it, including the
                // one after a rollback.
                using (repo)
                {
                    if (!repo.BeginTransaction(out uiReturnCode))
                    {
                        return false;
                    }
                    // New objects are added first so that their assigned IDs are written back into
                    // objDetailList before the model list is built from it. The && skips the
                    // conversion when adding fails.
                    bool bRet = AddNewObjects(objDetailList, lParentID, repo, out uiReturnCode)
                        && ConvertObjectDetailToObjectModelList(objDetailList, lParentID, mng, ref repo, ref models, ref statuses, out uiReturnCode);
                    // statuses[i] is read together with models[i], so statuses must hold at least
                    // as many entries as models. The loop stops at the first failed delete or
                    // update.
                    for (int i = 0; bRet && i < models.Count; i++)
                    {
                        // 未登録のまま削除されたオブジェクト（仮ID）は保存しない
                        if ((long)MiroMex.DataModel.ESVNSTATUS.TYPE_DELETE == statuses[i])
                        {
                            continue;
                        }
                        bRet = ((int)EDEL_FLG.ON == models[i].DelFlg)
                            ? repo.Delete(models[i], out uiReturnCode)
                            : repo.Update(models[i], true, out uiReturnCode);
                    }
                    // Save and Commit run only when every earlier step succeeded. The rollback
                    // writes its code to uiRollback, so uiReturnCode keeps the code of the step
                    // that failed.
                    if (!bRet || !repo.Save(out uiReturnCode) || !repo.Commit(out uiReturnCode))
                    {
                        repo.Rollback(out uiRollback);
                        return false;
                    }
                }
                // The first entry is taken as the root, so the list must not be empty. By now its
                // ID has been assigned if it was new.
                lNewRootObjectID = objDetailList[0].ObjectID;
            }
            catch
            {
                uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                return false;
            }
            // The tag list is read only after the commit, so a false return from here does not
            // mean the objects were left unsaved.
            return GetCategoryList(out userDefinedTagList, out uiReturnCode);
        }

        /// <summary>
        /// 未登録のオブジェクトを親の下に追加し、採番されたIDを詳細情報に戻す
        /// </summary>
        private bool AddNewObjects(IEnumerable<ObjectDetail> objDetailList, long lParentID, ObjectModelRepository repo, out uint uiReturnCode)
        {
            uiReturnCode = (uint)EnReturnCode.RETURN_SUCCESS;
            // Each call numbers its own level starting from 0.
            long lPosition = 0;
            foreach (var objDetail in objDetailList)
            {
                // A deleted entry is skipped together with its whole subtree, and it takes no
                // position.
                if (MiroMex.DataModel.ESVNSTATUS.TYPE_DELETE == objDetail.ObjectStatus)
                {
                    continue;
                }
                if (0 >= objDetail.ObjectID)
                {
                    ObjectModel objModel;
                    if (!ConvertObjectDetailToObjectModel(objDetail, lParentID, lPosition, out objModel, out uiReturnCode) ||
                        !repo.Add(objModel, out uiReturnCode))
                    {
                        return false;
                    }
                    // The ID is written back before recursing, so the children below are added
                    // under this object's new ID.
                    objDetail.ObjectID = objModel.ObjectID;
                }
                // Positions advance only under a nonzero parent, so at the top level every new
                // object gets position 0. Under parent 5, three siblings get 0, 1 and 2. Objects
                // that already exist also use up a position.
                if (0 != lParentID)
                {
                    lPosition++;
                }
                // Cast throws InvalidCastException if a child is not an ObjectDetail, and
                // SaveObjects reports that as an unexpected error.
                if (objDetail.ObjectOutlineChildren != null &&
                    !AddNewObjects(objDetail.ObjectOutlineChildren.Cast<ObjectDetail>(), objDetail.ObjectID, repo, out uiReturnCode))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 1オブジェクトの情報を登録する（未登録なら最上位に追加、登録済みなら内容を更新）
        /// </summary>
        public bool SaveObject(ObjectDetail objDetail, bool bCheckCategory, out uint uiReturnCode)
        {
            try
            {
                var mng = new DBServiceManager();
                if (!mng.CheckDBConnection(m_uiPostgrePort, m_uiRepositoryID, out uiReturnCode, uint.MaxValue))
                {
                    return false;
                }
                if (bCheckCategory)
                {
                    // 付けた分類が他のユーザに削除されていないか確認する
                    List<UserDefinedTag> tags;
                    if (!GetCategoryList(out tags, out uiReturnCode))
                    {
                        return false;
                    }
                    // An empty UseTagDetail passes this check. A null one throws, and the catch
                    // reports it as an unexpected error.
                    if (objDetail.UseTagDetail.Any(u => !tags.Any(t => t.TagID == u.TagID)))
                    {
                        uiReturnCode = (uint)EFUNCTION_RESULT.FUNCTION_TAGREVIEW_TAG_DELETED_MODIFIED;
                        return false;
                    }
                }
                ObjectModel objModel;
                // Parent 0 and position 0 place a new object at the top level.
                if (!ConvertObjectDetailToObjectModel(objDetail, 0, 0, out objModel, out uiReturnCode))
                {
                    return false;
                }
                using (var repo = new ObjectModelRepository(mng.GetConnection(m_uiPostgrePort, m_uiRepositoryID, uint.MaxValue)))
                {
                    // A new object is added and its ID is written back into objDetail. Save is
                    // called only on the update path.
                    if (0 >= objDetail.ObjectID)
                    {
                        if (!repo.Add(objModel, out uiReturnCode))
                        {
                            return false;
                        }
                        objDetail.ObjectID = objModel.ObjectID;
                        return true;
                    }
                    return repo.Update(objModel, false, out uiReturnCode) && repo.Save(out uiReturnCode);
                }
            }
            catch
            {
                uiReturnCode = (uint)EnReturnCode.RETURN_ERROR_UNEXPECTED;
                return false;
            }
        }
    }
}
