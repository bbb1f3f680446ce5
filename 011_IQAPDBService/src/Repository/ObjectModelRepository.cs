/*
 * Reads and changes object records and the data linked to them (relation items, features, tag
 * usages, rename history, database information) through several contexts built on one
 * DbConnection. Most public methods catch every exception and report a ReturnCode, either through
 * an out parameter with a bool result or as the uint return value. Only Add and RenameFolder save
 * by themselves. Update, Delete, Move and UpdateConvertDBDataTo2 only change tracked entities in
 * the main context, so the caller must call Save to write them, optionally between
 * BeginTransaction and Commit or Rollback. Deletion is soft: DelFlg 1 marks a removed object.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using MiroMex.Utility;
using IQAPDBService.DBContext;
using IQAPDBService.DataModel;
using IQAPDBService.Util;

#endregion

namespace IQAPDBService.Repository
{
    public class ObjectModelRepository : IDisposable
    {
        /// <summary>
        /// Main context. Every object query, save and transaction in this class goes through it;
        /// the other contexts are only read.
        /// </summary>
        private ObjectContext _context;

        public ObjectContext context
        {
            get { return _context; }
        }

        /// <summary>
        /// Set by BeginTransaction and used by Commit and Rollback. Only one is held at a time, so
        /// a second BeginTransaction replaces the reference to the first.
        /// </summary>
        private DbContextTransaction m_dbTransaction;
        /// <summary>
        /// Used only by SearchInfo to load every user-defined tag for name matching.
        /// </summary>
        private UserDefinedTagContext _context_UserDefinedTag;

        private UserDefinedTagContext context_UserDefinedTag
        {
            get { return _context_UserDefinedTag; }
        }

        /// <summary>
        /// Used only by SearchInfo to match keys against relation item data.
        /// </summary>
        private RelationItemsContext _context_RelationItems;

        private RelationItemsContext context_RelationItems
        {
            get { return _context_RelationItems; }
        }

        /// <summary>
        /// Used only by SearchInfo to match keys against feature data.
        /// </summary>
        private FeatureContext _context_Feature;

        private FeatureContext context_Feature
        {
            get { return _context_Feature; }
        }

        /// <summary>
        /// Used only by SearchInfo to map matching tags back to the objects that use them.
        /// </summary>
        private UseTagDetailContext _context_UseTagDetail;

        private UseTagDetailContext context_UseTagDetail
        {
            get { return _context_UseTagDetail; }
        }

        /// <summary>
        /// Read by GetFolderNameAtRevision; RenameFolder writes history through the main context
        /// instead.
        /// </summary>
        private ChangedNameHistoriesContext context_ChangedNameHistories { get; set; }
        /// <summary>
        /// Read by GetObjectRevisionRange for the stored revision boundary.
        /// </summary>
        private DBInformationContext context_DBInformation { get; set; }

        private bool _disposed;

        /// <summary>
        /// All contexts are built on the same connection object, so they reach the same database.
        /// </summary>
        public ObjectModelRepository(DbConnection connection)
        {
            _context = new ObjectContext(connection);
            _context_UserDefinedTag = new UserDefinedTagContext(connection);
            _context_RelationItems = new RelationItemsContext(connection);
            _context_Feature = new FeatureContext(connection);
            _context_UseTagDetail = new UseTagDetailContext(connection);
            context_ChangedNameHistories = new ChangedNameHistoriesContext(connection);
            context_DBInformation = new DBInformationContext(connection);
        }

        /// <summary>
        /// Suppressing finalization is correct here because Dispose(true) has already released the
        /// managed contexts.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so it only sets the disposed flag and touches no managed
        /// context.
        /// </summary>
        ~ObjectModelRepository()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless; each disposed member is also set to
            // null.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_context != null)
                    {
                        _context.Dispose();
                        _context = null;
                    }

                    if (m_dbTransaction != null)
                    {
                        m_dbTransaction.Dispose();
                        m_dbTransaction = null;
                    }

                    if (_context_UserDefinedTag != null)
                    {
                        _context_UserDefinedTag.Dispose();
                        _context_UserDefinedTag = null;
                    }

                    if (_context_RelationItems != null)
                    {
                        _context_RelationItems.Dispose();
                        _context_RelationItems = null;
                    }

                    if (_context_Feature != null)
                    {
                        _context_Feature.Dispose();
                        _context_Feature = null;
                    }

                    if (_context_UseTagDetail != null)
                    {
                        _context_UseTagDetail.Dispose();
                        _context_UseTagDetail = null;
                    }
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Starts a transaction on the main context's database. Add, Save and RenameFolder then run
        /// inside it until Commit or Rollback.
        /// </summary>
        public bool BeginTransaction(out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            try
            {
                // A failure to start, such as an already open transaction, is caught and reported
                // as DBAccessError.
                m_dbTransaction = context.Database.BeginTransaction();
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Commits the transaction kept by BeginTransaction. Calling it without one throws inside
        /// the try and returns DBAccessError.
        /// </summary>
        public bool Commit(out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            try
            {
                m_dbTransaction.Commit();
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rolls back the kept transaction. Like Commit, it returns DBAccessError when none was
        /// started or the rollback fails.
        /// </summary>
        public bool Rollback(out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            try
            {
                m_dbTransaction.Rollback();
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// When bDelObjFlg is true, soft-deleted objects are returned as well; when false, only
        /// rows with DelFlg 0 are returned.
        /// </summary>
        public bool FindAll(bool bDelObjFlg, out List<ObjectModel> lstObjectModels, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);
            lstObjectModels = new List<ObjectModel>();

            bool breturn = true;

            try
            {
                if (bDelObjFlg)
                {
                    // Loads every object row into memory with no filter.
                    lstObjectModels = context.ObjectModels.ToList();
                }
                else
                {
                    lstObjectModels = context.ObjectModels.Where(temp => temp.DelFlg == 0).ToList();
                }
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Find returns the entity the main context tracks. A caller that edits it and then passes
        /// it to Update takes the ReferenceEquals shortcut there.
        /// </summary>
        public bool FindById(Int64 lObjectID, out ObjectModel objectModel, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);
            objectModel = null;

            bool breturn = true;

            try
            {
                objectModel = context.ObjectModels
                    .Find(lObjectID);

                // A missing ID gives false with TargetDataNonExistent rather than DBAccessError.
                if (null == objectModel)
                {
                    uiReturnCode = (uint) (ReturnCode.TargetDataNonExistent);
                    return false;
                }
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Lists the direct children of a parent, sorted by Position. An empty list, not null, is
        /// returned on success when there are none.
        /// </summary>
        public bool FindChildren(Int64 lParentObjectID, bool bDelObjFlg, out List<ObjectModel> objectModelList,
            out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);
            objectModelList = null;

            bool breturn = true;
            List<ObjectModel> lstTmpData = null;

            try
            {
                if (bDelObjFlg)
                {
                    lstTmpData = context.ObjectModels
                        .Where(temp => temp.ParentObjectID == lParentObjectID).ToList();
                }
                else
                {
                    lstTmpData = context.ObjectModels
                        .Where(temp => temp.ParentObjectID == lParentObjectID && temp.DelFlg == 0).ToList();
                }

                if (null != lstTmpData && 0 < lstTmpData.Count)
                {
                    // The sort runs in memory after the query, with Position ascending; children
                    // with equal Position keep their order from the query.
                    var order = lstTmpData.OrderBy(temp => temp.Position);
                    objectModelList = new List<ObjectModel>(order);
                }
                else
                {
                    objectModelList = new List<ObjectModel>();
                }
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// The return value tells whether the check ran; bResult tells whether the object is live.
        /// A soft-deleted object gives true with bResult false, and a missing one gives false with
        /// TargetDataNonExistent.
        /// </summary>
        public bool CheckObjectExistence(long lObjectID, out bool bResult, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);
            bResult = false;

            // IDs of zero or below are rejected before any database access.
            if (0 >= lObjectID)
            {
                uiReturnCode = (uint) (ReturnCode.ArgumentError);
                return false;
            }

            var breturn = true;
            ObjectModel objectModel = null;

            try
            {
                objectModel = context.ObjectModels.Find(lObjectID);

                if (null != objectModel)
                {
                    // Only DelFlg 1 counts as deleted here; any other value is treated as live.
                    if (1 == objectModel.DelFlg)
                    {
                        bResult = false;
                    }
                    else
                    {
                        bResult = true;
                    }
                }
                else
                {
                    uiReturnCode = (uint) (ReturnCode.TargetDataNonExistent);
                    bResult = false;
                    breturn = false;
                }
            }
            catch
            {
                bResult = false;
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Unlike the other write methods, this one calls SaveChanges right away, so the new row is
        /// written as soon as it returns.
        /// </summary>
        public bool Add(ObjectModel objectModel, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            bool breturn = true;

            if (null == objectModel)
            {
                uiReturnCode = (uint) (ReturnCode.ArgumentError);
                return false;
            }

            try
            {
                context.ObjectModels.Add(objectModel);

                context.SaveChanges();
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Copies the caller's values onto the tracked row with the same ObjectID. The tree fields
        /// (path, DelFlg, parent, position and revisions) are copied only when bSaveTree is true.
        /// Nothing is saved here; Save must follow.
        /// </summary>
        public bool Update(ObjectModel objectModel, bool bSaveTree, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            bool breturn = true;

            if (null == objectModel)
            {
                uiReturnCode = (uint) (ReturnCode.ArgumentError);
                return false;
            }

            try
            {
                // Single throws when no row has this ObjectID, so an unknown ID ends in the catch
                // with DBAccessError.
                ObjectModel dbData = context.ObjectModels.Single(x => x.ObjectID == objectModel.ObjectID);

                if (null == dbData)
                {
                    uiReturnCode = (uint) (ReturnCode.TargetDataNonExistent);
                    return false;
                }

                // The instance FindById hands out is the tracked one: its edits are tracked
                // already, and clearing its collections below would empty the source too.
                if (ReferenceEquals(dbData, objectModel))
                {
                    return breturn;
                }

                dbData.TagFileVersion = objectModel.TagFileVersion;
                dbData.TagFileCreatedDate = objectModel.TagFileCreatedDate;
                dbData.TagFileCreatedTime = objectModel.TagFileCreatedTime;
                dbData.TagFileModifiedDate = objectModel.TagFileModifiedDate;
                dbData.TagFileModifiedTime = objectModel.TagFileModifiedTime;
                dbData.TagSpecVersion = objectModel.TagSpecVersion;
                dbData.Language = objectModel.Language;
                dbData.ObjectName = objectModel.ObjectName;
                dbData.ObjectType = objectModel.ObjectType;
                dbData.ObjectSubType = objectModel.ObjectSubType;
                dbData.ObjectSupportModel = objectModel.ObjectSupportModel;
                dbData.ObjectVersion = objectModel.ObjectVersion;
                dbData.ObjectModifiedDate = objectModel.ObjectModifiedDate;
                dbData.ObjectModifiedTime = objectModel.ObjectModifiedTime;
                dbData.ObjectFileName = objectModel.ObjectFileName;
                dbData.ObjectFileSize = objectModel.ObjectFileSize;
                dbData.Creator = objectModel.Creator;

                // The relation items, tag usages and features are replaced as whole collections:
                // the tracked row's current items are cleared, then the caller's items are added.
                dbData.RelationItemsModels.Clear();
                foreach (RelationItemsModel items in objectModel.RelationItemsModels)
                {
                    dbData.RelationItemsModels.Add(items);
                }

                dbData.Remarks = objectModel.Remarks;

                dbData.UseTagDetailModels.Clear();
                foreach (UseTagDetailModel detailitems in objectModel.UseTagDetailModels)
                {
                    dbData.UseTagDetailModels.Add(detailitems);
                }

                // The detail lists of the current features are emptied before the feature
                // collection itself is cleared.
                foreach (var featureItem in dbData.FeatureModels)
                {
                    if (featureItem.FeatureDetailModels != null)
                    {
                        featureItem.FeatureDetailModels.Clear();
                    }
                }

                dbData.FeatureModels.Clear();
                foreach (FeatureModel featureitems in objectModel.FeatureModels)
                {
                    dbData.FeatureModels.Add(featureitems);
                }

                // With bSaveTree false, the object keeps its place in the tree and its deletion
                // state even if the caller's copy differs.
                if (bSaveTree)
                {
                    dbData.ObjectRelativePath = objectModel.ObjectRelativePath;
                    dbData.DelFlg = objectModel.DelFlg;
                    dbData.ParentObjectID = objectModel.ParentObjectID;
                    dbData.Position = objectModel.Position;
                    dbData.AddedRevision = objectModel.AddedRevision;
                    dbData.DeletedRevision = objectModel.DeletedRevision;
                }
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Writes all pending changes in the main context, including those left by Update, Delete,
        /// Move and UpdateConvertDBDataTo2, inside the open transaction if there is one.
        /// </summary>
        public bool Save(out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            bool breturn = true;

            try
            {
                context.SaveChanges();
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Soft delete: the row stays and gets DelFlg 1, plus the caller's Position and
        /// DeletedRevision. An unknown ID makes Single throw, which gives DBAccessError. Save must
        /// follow.
        /// </summary>
        public bool Delete(ObjectModel objDelete, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            bool breturn = true;

            if (null == objDelete)
            {
                uiReturnCode = (uint) (ReturnCode.ArgumentError);
                return false;
            }

            try
            {
                ObjectModel dbData = context.ObjectModels.Single(x => x.ObjectID == objDelete.ObjectID);

                dbData.DelFlg = 1;
                dbData.Position = objDelete.Position;
                dbData.DeletedRevision = objDelete.DeletedRevision;
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// Changes only Position on the tracked row; every other field of the argument is ignored.
        /// Save must follow.
        /// </summary>
        public bool Move(ObjectModel objectModel, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            bool breturn = true;

            if (null == objectModel)
            {
                uiReturnCode = (uint) (ReturnCode.ArgumentError);
                return false;
            }

            try
            {
                ObjectModel dbData = context.ObjectModels.Single(x => x.ObjectID == objectModel.ObjectID);

                if (null == dbData)
                {
                    uiReturnCode = (uint) (ReturnCode.TargetDataNonExistent);
                    return false;
                }

                dbData.Position = objectModel.Position;
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                breturn = false;
            }

            return breturn;
        }

        /// <summary>
        /// AND search over several sources. An object is returned only when every key in
        /// strSearchList matched it in at least one source: its own fields, a relation item, a
        /// feature, or a user-defined tag it uses. DelFlg is not checked, so soft-deleted objects
        /// can appear.
        /// </summary>
        public bool SearchInfo(List<string> strSearchList, out List<ObjectModel> objList, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);
            objList = new List<ObjectModel>();

            var bReturn = true;

            try
            {
                // A null or empty key list is an ArgumentError; no query runs.
                if (null == strSearchList || 0 == strSearchList.Count)
                {
                    uiReturnCode = (uint) (ReturnCode.ArgumentError);
                    return false;
                }

                // Maps each ObjectID to one flag per key, each flag at the same index as its key.
                // Example: keys ["ab", "cd"]; object 5 matches "ab" by name and "cd" through a
                // feature, giving [true, true], while object 7 matches only "ab", giving [true,
                // false].
                var matchDictionary = new Dictionary<Int64, List<bool>>();

                // Tags are loaded once before the key loop and filtered in memory for each key.
                var usertag_list = context_UserDefinedTag.UserDefinedTagModels.ToList();

                foreach (string strKey in strSearchList)
                {
                    // Matches the key, case-sensitively, against the object name, display type,
                    // support model, file name, creator and remarks. The display type comes from
                    // ObjectTypeUtility and is not matched when it is "Folder" or "MISC".
                    var obj_list_model = context.ObjectModels.ToReadOnlyCollection().Select(targetData => new
                    {
                        targetData,
                        itemObjectName = targetData.ObjectName.ToString()
                    }).Select(t => new
                    {
                        t,
                        itemObjectType =
                        ObjectTypeUtility.ConvertToDisplayObjectType(t.targetData.ObjectType, t.targetData.ObjectSubType)
                    }).Select(t => new
                    {
                        t,
                        itemObjectSupportModel = t.t.targetData.ObjectSupportModel.ToString()
                    }).Select(t => new
                    {
                        t,
                        itemObjectFileName = t.t.t.targetData.ObjectFileName.ToString()
                    }).Select(t => new
                    {
                        t,
                        itemCreator = t.t.t.t.targetData.Creator.ToString()
                    }).Select(t => new
                    {
                        t,
                        itemRemarks = t.t.t.t.t.targetData.Remarks.ToString()
                    }).Where(t => t.t.t.t.t.t.itemObjectName.Contains(strKey)
                                  || (("Folder" != t.t.t.t.t.itemObjectType
                                       && "MISC" != t.t.t.t.t.itemObjectType
                                       && t.t.t.t.t.itemObjectType.Contains(strKey))
                                      || t.t.t.t.itemObjectSupportModel.Contains(strKey)
                                      || t.t.t.itemObjectFileName.Contains(strKey)
                                      || t.t.itemCreator.Contains(strKey)
                                      || t.itemRemarks.Contains(strKey))).Select(t => t.t.t.t.t.t.targetData);

                    // Every hit sets this key's flag. A new ObjectID first gets a list of false
                    // flags, one per key.
                    foreach (ObjectModel targetData in obj_list_model)
                    {
                        if (!matchDictionary.ContainsKey(targetData.ObjectID))
                        {
                            matchDictionary.Add(targetData.ObjectID, new List<bool>((strSearchList.Select(item => false))));
                            // FindIndex returns the first position of the key. With a duplicate
                            // key, its later position is never set to true, so no object can pass
                            // the final all-true check.
                            matchDictionary[targetData.ObjectID][strSearchList.FindIndex(item => item == strKey)] = true;
                        }
                        else
                        {
                            matchDictionary[targetData.ObjectID][strSearchList.FindIndex(item => item == strKey)] = true;
                        }
                    }

                    // Relation items whose Data contains the key mark their owning ObjectID, even
                    // when the object's own fields did not match.
                    var relationitems_list_model =
                        context_RelationItems.RelationItemsModels.Select(targetData => new
                        {
                            targetData,
                            itemData = targetData.Data.ToString()
                        })
                            .Where(t => t.itemData.Contains(strKey));

                    foreach (RelationItemsModel targetData in relationitems_list_model.Select(t => t.targetData))
                    {
                        if (!matchDictionary.ContainsKey(targetData.ObjectID))
                        {
                            matchDictionary.Add(targetData.ObjectID, new List<bool>((strSearchList.Select(item => false))));
                            matchDictionary[targetData.ObjectID][strSearchList.FindIndex(item => item == strKey)] = true;
                        }
                        else
                        {
                            matchDictionary[targetData.ObjectID][strSearchList.FindIndex(item => item == strKey)] = true;
                        }
                    }

                    // Features whose Data contains the key mark their owning ObjectID in the same
                    // way.
                    var feature_model = context_Feature.FeatureModels
                        .Select(targetData => new
                        {
                            targetData,
                            itemData = targetData.Data.ToString()
                        })
                        .Where(t => t.itemData.Contains(strKey));

                    foreach (FeatureModel targetData in feature_model.Select(t => t.targetData))
                    {
                        if (!matchDictionary.ContainsKey(targetData.ObjectID))
                        {
                            matchDictionary.Add(targetData.ObjectID, new List<bool>((strSearchList.Select(item => false))));
                            matchDictionary[targetData.ObjectID][strSearchList.FindIndex(item => item == strKey)] = true;
                        }
                        else
                        {
                            matchDictionary[targetData.ObjectID][strSearchList.FindIndex(item => item == strKey)] = true;
                        }
                    }

                    // Tags are matched by name; each matching tag is then traced through its usage
                    // rows to the objects that use it.
                    var user_defined_tag = usertag_list.Select(targetData => new
                    {
                        targetData,
                        itemName = targetData.TagName
                    })
                        .Where(t => t.itemName.Contains(strKey)).Select(t => t.targetData);

                    if (null != user_defined_tag && 0 < user_defined_tag.Count())
                    {
                        foreach (var userDefinedTag in user_defined_tag)
                        {
                            // One usage query runs per matching tag, so a key that matches many
                            // tag names leads to many queries.
                            var relationtaguse_list_model =
                                context_UseTagDetail.UseTagDetailModels.Select(targetData => new
                                {
                                    targetData,
                                    itemTagID = targetData.TagID
                                })
                                    .Where(t => userDefinedTag.TagID == t.itemTagID)
                                    .Select(t => t.targetData);

                            if (null == relationtaguse_list_model || 0 >= relationtaguse_list_model.Count())
                            {
                                continue;
                            }

                            foreach (UseTagDetailModel detailModel in relationtaguse_list_model)
                            {
                                if (!matchDictionary.ContainsKey(detailModel.ObjectID))
                                {
                                    matchDictionary.Add(detailModel.ObjectID,
                                        new List<bool>((strSearchList.Select(item => false))));
                                    matchDictionary[detailModel.ObjectID][strSearchList.FindIndex(item => item == strKey)] =
                                        true;
                                }
                                else
                                {
                                    matchDictionary[detailModel.ObjectID][strSearchList.FindIndex(item => item == strKey)] =
                                        true;
                                }
                            }
                        }
                    }
                }

                // Runs after all keys are processed. An object is included only when its list has
                // no false flag left.
                foreach (KeyValuePair<Int64, List<bool>> matchBool in matchDictionary)
                {
                    if (false == matchBool.Value.Contains(false))
                    {
                        // Loads the full object by key; the order of results follows the
                        // dictionary, not any sort.
                        var searchResult = context.ObjectModels.Find(matchBool.Key);
                        objList.Add(searchResult);
                    }
                }
            }
            catch
            {
                uiReturnCode = (uint) (ReturnCode.DBAccessError);
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// 2.0新規変換対象(相対パスの先頭階層が「名称##」のままのオブジェクト)を、追跡しない複製で取得する。
        /// </summary>
        public bool FindConvertDBDataTo2(out List<ObjectModel> objConvertInfoList, out uint uiReturnCode)
        {
            // Selects objects whose relative path is non-empty and whose first backslash segment
            // ends with "##". For example, "Name##\\sub" qualifies and "Name\\Name##" does not.
            uiReturnCode = (uint) (ReturnCode.OK);
            objConvertInfoList = new List<ObjectModel>();

            try
            {
                // AsNoTracking gives detached copies, so the caller can edit paths freely; the
                // edits reach the database only through UpdateConvertDBDataTo2 and a later Save.
                // AsEnumerable makes the string split run in memory.
                objConvertInfoList = context.ObjectModels.AsNoTracking().AsEnumerable()
                    .Where(c => !String.IsNullOrEmpty(c.ObjectRelativePath) && c.ObjectRelativePath.Split('\\')[0].EndsWith("##"))
                    .ToList();
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessCommandError);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes back only ObjectRelativePath from the detached copies to the tracked rows with
        /// the same IDs. Nothing is saved here.
        /// </summary>
        public bool UpdateConvertDBDataTo2(List<ObjectModel> objConvertInfoList, out uint uiReturnCode)
        {
            uiReturnCode = (uint) (ReturnCode.OK);

            // 2.0新規変換情報が存在しない時点で正常復帰
            if ((null == objConvertInfoList) || (0 == objConvertInfoList.Count()))
            {
                return true;
            }

            try
            {
                // 2.0新規変換対象のDB情報を取得する。
                var convertObjectIDList = objConvertInfoList.Select(targetItem => targetItem.ObjectID);
                // A single query selects every tracked row whose ObjectID is in the list; IDs with
                // no row are skipped without error.
                var convertTargetList = context.ObjectModels.Where(c => convertObjectIDList.Contains(c.ObjectID));

                foreach (ObjectModel updateTarget in convertTargetList)
                {
                    // 2.0新規変換処理にて取得されたオブジェクト情報を取得する。
                    ObjectModel convertInfo = (from c in objConvertInfoList
                                               where c.ObjectID == updateTarget.ObjectID
                                               select c).Single();

                    // Single throws if the list holds the same ObjectID twice, which ends in
                    // DBAccessCommandError.
                    updateTarget.ObjectRelativePath = convertInfo.ObjectRelativePath;
                }
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessCommandError);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a branch family: the root object first, then every object whose
        /// BranchRootObjectID points to it. The return code starts as TargetDataNonExistent and
        /// becomes OK only when a root is found.
        /// </summary>
        public uint GetAllRelateBranches(long objectID, out List<ObjectModel> objectModels)
        {
            UInt32 uiReturnCode = (UInt32)ReturnCode.TargetDataNonExistent;

            objectModels = new List<ObjectModel>();

            try
            {
                var tmpObjectModel = context.ObjectModels.Find(objectID);

                if (null != tmpObjectModel)
                {
                    // Branch ObjectID exist
                    if (0 != tmpObjectModel.BranchRootObjectID)
                    {
                        var tmpBranchObject = context.ObjectModels.Find(tmpObjectModel.BranchRootObjectID);

                        // If the referenced root row is missing, the list stays empty and the code
                        // stays TargetDataNonExistent.
                        if (null != tmpBranchObject)
                        {
                            var objectList = context.ObjectModels.Where(objol => objol.BranchRootObjectID == tmpObjectModel.BranchRootObjectID).ToList();
                            objectModels.Add(tmpBranchObject);

                            objectModels.AddRange(objectList);

                            uiReturnCode = (UInt32)ReturnCode.OK;
                        }
                    }
                    else
                    {
                        // A zero BranchRootObjectID means the object is treated as a root: it
                        // comes first, followed by every object that names it as root.
                        var objectList = context.ObjectModels.Where(objol => objol.BranchRootObjectID == tmpObjectModel.ObjectID).ToList();
                        objectModels.Add(tmpObjectModel);

                        objectModels.AddRange(objectList);

                        uiReturnCode = (UInt32)ReturnCode.OK;
                    }
                }
            }
            catch
            {
                uiReturnCode = (UInt32)ReturnCode.DBAccessError;
            }

            return uiReturnCode;
        }

        /// <summary>
        /// Tells whether folderName no longer matches the object's stored location, compared
        /// case-insensitively. The result is OK as soon as the object exists; a missing object
        /// leaves TargetDataNonExistent.
        /// </summary>
        public uint IsRenamedFolder(long objectID, string folderName, out bool isRenamed)
        {
            uint uiReturnCode = (uint)(ReturnCode.TargetDataNonExistent);

            isRenamed = false;

            try
            {
                var targetdata = context.ObjectModels.FirstOrDefault(x => x.ObjectID == objectID);

                if (null != targetdata)
                {
                    uiReturnCode = (uint)(ReturnCode.OK);

                    // 検査対象のオブジェクトがフォルダの場合
                    if (ObjectUtility.IsFolder(targetdata.ObjectType))
                    {
                        // For a folder, the name counts as current if it equals either the stored
                        // file name or the stored relative path.
                        if (String.Compare(targetdata.ObjectFileName, folderName, true) != 0 && String.Compare(targetdata.ObjectRelativePath, folderName, true) != 0)
                        {
                            isRenamed = true;

                        }
                    }
                    // 検査対象のオブジェクトがフォルダ直下の場合。
                    else if (targetdata.ObjectType == "MISC")
                    {
                        var parentObj = context.ObjectModels.FirstOrDefault(x => x.ObjectID == targetdata.ParentObjectID);

                        // A MISC item directly under a "Folder" must have a path starting with the
                        // folder name and then that name plus "##". For "Docs" that is
                        // "Docs\\Docs##".
                        if (parentObj != null && parentObj.ObjectType == "Folder")
                        {
                            isRenamed = !targetdata.ObjectRelativePath.StartsWith(folderName + "\\" + folderName + "##", StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            isRenamed = !targetdata.ObjectRelativePath.StartsWith(folderName + "\\", StringComparison.OrdinalIgnoreCase);
                        }
                    }
                    // 検査対象のオブジェクトがフォルダ配下にいる場合。
                    else
                    {
                        // Any other object only needs its path to start with the folder name
                        // followed by a backslash.
                        isRenamed = !targetdata.ObjectRelativePath.StartsWith(folderName + "\\", StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessError);
            }

            return uiReturnCode;
        }

        /// <summary>
        /// Renames a folder, records the old and new names for the given revision, and rewrites the
        /// relative paths of the folder and all its non-deleted descendants. Saving and committing
        /// happen inside a transaction opened here.
        /// </summary>
        public uint RenameFolder(long folderObjectID, long revision, string newName)
        {
            uint uiReturnCode = (uint)(ReturnCode.TargetDataNonExistent);

            try
            {
                // Only rows with type exactly "Folder" can be renamed; any other ID returns
                // TargetDataNonExistent before any change.
                var folderObject = context.ObjectModels.FirstOrDefault(x => x.ObjectID == folderObjectID && x.ObjectType == "Folder");

                if (folderObject == null)
                {
                    return uiReturnCode;
                }

                // Breadth-first walk. The folder is taken from the front of the work list and its
                // non-deleted children are appended, until the list is empty. Soft-deleted
                // descendants and their subtrees are left out and keep their old paths.
                var inspectionObjectList = new List<ObjectModel>(); // 検査対象オブジェクトリスト
                var resultObjectList = new List<ObjectModel>(); // 戻り値用オブジェクトリスト
                inspectionObjectList.Add(folderObject);

                // 検査対象オブジェクトを順番に検査。
                while (inspectionObjectList.Count > 0)
                {
                    // 検査対象のオブジェクトをDBから取得。
                    var inspectObject = inspectionObjectList[0];

                    // 取得したオブジェクトを処理対象リストへ追加。
                    resultObjectList.Add(inspectObject);

                    // 検査対象リストから処理対象となったオブジェクトを削除。
                    inspectionObjectList.Remove(inspectObject);

                    // 次の検査対象のオブジェクトを取得する。
                    var nextInspectionObjectList = context.ObjectModels.Where(x => x.ParentObjectID == inspectObject.ObjectID && x.DelFlg == 0).ToList();

                    if (nextInspectionObjectList.Count > 0)
                    {
                        // 次の検査対象オブジェクトリストを検査対象リストへ追加。
                        inspectionObjectList.AddRange(nextInspectionObjectList);
                    }
                }

                // Opens its own transaction on the main context. This throws if one started by
                // BeginTransaction is still open, and the outer catch then returns DBAccessError.
                using (var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        var beforeChangeName = folderObject.ObjectFileName;

                        // The history row records the file name before the change, which
                        // GetFolderNameAtRevision later uses to find the name at a past revision.
                        var changeNameHistoryModel = new ChangedNameHistoriesModel()
                        {
                            ObjectID = folderObjectID,
                            Revision = revision,
                            BeforeChangeName = beforeChangeName,
                            AfterChangeName = newName,
                        };

                        // リネーム履歴を登録する。
                        context.ChangedNameHistoriesModels.Add(changeNameHistoryModel);

                        string[] arrayFilePath = null;

                        foreach (var objLists in resultObjectList)
                        {
                            // The folder itself gets the new name as its name, relative path and
                            // file name.
                            if (objLists.ObjectID == folderObjectID)
                            {
                                objLists.ObjectName = newName;
                                objLists.ObjectRelativePath = newName;
                                objLists.ObjectFileName = newName;
                                continue;
                            }

                            // ファイルパスを「\」区切りで配列で取得
                            arrayFilePath = objLists.ObjectRelativePath.Split(new char[] { '\\' });

                            // ターゲットがフォルダ直下なら長さは２となるが、フォルダ配下なら３となるので注意、もちろん下より深い階層であればより長くなる
                            if (objLists.ObjectType == "MISC" || objLists.ObjectType == "Folder Format")
                            {
                                // A MISC or "Folder Format" item directly under the renamed folder
                                // has its first two segments rewritten. For example,
                                // "Old\\Old##\\a.txt" becomes "New\\New##\\a.txt" when renaming
                                // Old to New. A path with a single segment throws here and the
                                // whole rename is rolled back.
                                if (folderObjectID == objLists.ParentObjectID)
                                {
                                    arrayFilePath[0] = newName;
                                    arrayFilePath[1] = newName + "##";
                                }
                                else
                                {
                                    arrayFilePath[0] = newName;
                                }
                            }
                            else
                            {
                                // Deeper items only change their first segment, so "Old\\Sub\\b"
                                // becomes "New\\Sub\\b".
                                arrayFilePath[0] = newName;
                            }

                            objLists.ObjectRelativePath = String.Join("\\", arrayFilePath);
                        }

                        // Saving before the commit writes the history row and every rewritten path
                        // in the same transaction.
                        context.SaveChanges();
                        transaction.Commit();

                        uiReturnCode = (uint)(ReturnCode.OK);
                    }
                    catch
                    {
                        // On any failure the transaction is rolled back, so neither the history
                        // row nor the path changes reach the database.
                        transaction.Rollback();
                        uiReturnCode = (uint)(ReturnCode.DBAccessError);
                    }
                }
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessError);
            }

            return uiReturnCode;
        }

        /// <summary>
        /// Finds the folder's name at a revision using rename history. When nothing is found, the
        /// current file name of a "Folder" row is used. Zero or a negative revision skips the
        /// history.
        /// </summary>
        public uint GetFolderNameAtRevision(long folderObjectID, long revision, out string folderName)
        {
            uint uiReturnCode = (uint)(ReturnCode.TargetDataNonExistent);

            folderName = String.Empty;

            try
            {
                if (revision > 0)
                {
                    // 対象のフォルダが該当リビジョンでリネームされている場合は、アフター名称が現存名称となる。
                    var renameFolderNameList = context_ChangedNameHistories.ChangedNameHistoriesModels
                        .Where(x => x.ObjectID == folderObjectID && x.Revision == revision)
                        .Select(x => x.AfterChangeName)
                        .ToList();

                    // 該当リビジョンでリネームされていない場合は、該当リビジョンより大きいリビジョンからの最小値の情報を取得し、
                    // ビフォー名が現存名称となる。
                    if (renameFolderNameList.Count <= 0)
                    {
                        // Example with renames at revision 10 (A to B) and 20 (B to C): revision
                        // 10 gives B from its own row; revision 15 has no row, so the earliest
                        // later rename (20) is used and its old name B is returned; revision 25
                        // finds nothing here.
                        renameFolderNameList = context_ChangedNameHistories.ChangedNameHistoriesModels
                        .Where(x => x.ObjectID == folderObjectID && x.Revision > revision)
                        .OrderBy(x => x.Revision)
                        .Select(x => x.BeforeChangeName)
                        .ToList();
                    }

                    if (renameFolderNameList.Count > 0)
                    {
                        // When several rows match, the first is taken; for the later-rename query
                        // this is the lowest revision because of the ordering.
                        folderName = renameFolderNameList[0];
                        uiReturnCode = (uint)(ReturnCode.OK);
                    }
                }

                // リネーム履歴より取得できず、かつフォルダの場合、DBに格納されている名称を返す。
                if (String.IsNullOrEmpty(folderName))
                {
                    // Also reached when history gave an empty name. A row that is not a "Folder"
                    // leaves TargetDataNonExistent.
                    var objectModel = context.ObjectModels.Find(folderObjectID);
                    if (objectModel != null && objectModel.ObjectType == "Folder")
                    {
                        folderName = objectModel.ObjectFileName;
                        uiReturnCode = (uint)(ReturnCode.OK);
                    }
                }
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessError);
            }
            return uiReturnCode;
        }

        /// <summary>
        /// Compares lowercased strings so the prefix match ignores case. The match is made on
        /// ObjectName but the ObjectFileName values of the matching non-deleted folders are
        /// returned. No match gives an empty list with OK.
        /// </summary>
        public uint GetMatchForwardFolderNames(string folderName, out List<string> matchFolderNames)
        {
            uint uiReturnCode = (uint)(ReturnCode.OK);

            matchFolderNames = new List<string>();

            try
            {
                var oModels = context.ObjectModels.Where(x =>
                                // フォルダのみが対象
                                x.ObjectType == "Folder" && x.DelFlg == 0 &&
                                // 前方一致した文字列をフォルダ名称の検索対象とする。
                                x.ObjectName.ToLower().StartsWith(folderName.ToLower()));
                matchFolderNames = oModels.Select(y => y.ObjectFileName).ToList();
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessError);
            }

            return uiReturnCode;
        }

        /// <summary>
        /// isExisted becomes true when any non-deleted object whose type is in
        /// TagDataDef.FolderTypes has a file name equal to folderName, ignoring case.
        /// </summary>
        public uint IsFolderNameExisted(string folderName, out bool isExisted)
        {
            uint uiReturnCode = (uint)(ReturnCode.OK);

            isExisted = false;

            try
            {
                // 完全一致した文字列をフォルダ名称の検索対象とする。
                if (context.ObjectModels.Any(x => x.DelFlg == 0 && MiroMex.Def.TagDataDef.FolderTypes.Contains(x.ObjectType) && x.ObjectFileName.ToLower() == folderName.ToLower()))
                {
                    isExisted = true;
                }
            }
            catch
            {
                uiReturnCode = (uint)(ReturnCode.DBAccessError);
            }

            return uiReturnCode;
        }


        /// <summary>
        /// [メソッド概要]
        /// 対象オブジェクトが追加、削除されたリビジョンの範囲を取得する。
        /// [引数]
        /// objectID：対象オブジェクトのID
        /// </summary>
        public uint GetObjectRevisionRange(long objectID, out long[] revisionRange)
        {
            // Stays TargetDataNonExistent, with the array left as [0, 0], when the object is
            // missing.
            uint returnCode = (uint)ReturnCode.TargetDataNonExistent;

            ObjectModel objectModel;
            DBInformationModel dbInfo;

            revisionRange = new long[2];
            long maxSVNRevision;

            try
            {
                objectModel = context.ObjectModels.Find(objectID);

                if (null != objectModel)
                {
                    // The upper bound for objects with no revision data comes from the
                    // "SvnRevisionBeforeStep2" entry. It stays 0 when the entry or its value is
                    // missing, and a value that long.Parse cannot read throws into the catch.
                    dbInfo = context_DBInformation.DBInformationModels.FirstOrDefault(x => x.InfoName == "SvnRevisionBeforeStep2");
                    maxSVNRevision = 0;
                    if (dbInfo != null && !string.IsNullOrEmpty(dbInfo.InfoValue))
                    {
                        maxSVNRevision = long.Parse(dbInfo.InfoValue);
                    }

                    // With no added and no deleted revision, the range is 0 up to the stored
                    // boundary. Example: boundary 300 gives [0, 300].
                    if (objectModel.AddedRevision == 0 && objectModel.DeletedRevision == 0)
                    {
                        revisionRange[0] = 0;
                        revisionRange[1] = maxSVNRevision;
                    }
                    else if (objectModel.AddedRevision > 0 && objectModel.DeletedRevision == 0)
                    {
                        // Added but not deleted gives an upper bound of -1. Example: added 7 gives
                        // [7, -1].
                        revisionRange[0] = objectModel.AddedRevision;
                        revisionRange[1] = -1;
                    }
                    else if (objectModel.AddedRevision > 0 && objectModel.DeletedRevision > 0)
                    {
                        // Both revisions set gives them as they are. Example: added 7, deleted 12
                        // gives [7, 12].
                        revisionRange[0] = objectModel.AddedRevision;
                        revisionRange[1] = objectModel.DeletedRevision;
                    }
                    else if (objectModel.AddedRevision == 0 && objectModel.DeletedRevision > 0)
                    {
                        // Deleted with no added revision gives a lower bound of 0. Example:
                        // deleted 12 gives [0, 12].
                        revisionRange[0] = 0;
                        revisionRange[1] = objectModel.DeletedRevision;
                    }

                    // Any other combination, such as a negative revision, matches none of the
                    // branches, leaves [0, 0] and still returns OK.
                    returnCode = (uint)ReturnCode.OK;
                }
            }
            catch
            {
                returnCode = (uint)ReturnCode.DBAccessError;
            }

            return returnCode;
        }
    }
}
