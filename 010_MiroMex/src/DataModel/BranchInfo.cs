/*
 * Holds branch data for one object: its added and deleted revisions, the IDs of its branch parent
 * and branch root, its relative path, and a list of tag details. The second constructor fills all
 * of this from an ObjectOutline and can optionally rebuild the tag list from the outline's
 * entries.
 */
using System.Collections.ObjectModel;

namespace MiroMex.DataModel
{
    /// <summary>
    /// 分岐情報クラス
    /// </summary>
    public class BranchInfo : ObjectBase
    {
        #region 分岐情報のメンバ

        /// <summary>
        /// Starts as an empty collection so callers can add to it at once, but the public setter
        /// can replace it, including with null.
        /// </summary>
        private ObservableCollection<UseTagDetail> m_UseTagDetail = new ObservableCollection<UseTagDetail>();

        #endregion //分岐情報のメンバ

        #region プロパティ
        /// <summary>
        /// 追加リビジョン
        /// </summary>
        public long AddedRevision { get; set; }
        /// <summary>
        /// 削除リビジョン
        /// </summary>
        public long DeletedRevision { get; set; }
        /// <summary>
        /// 分岐元オブジェクトID
        /// </summary>
        public long BranchParentObjectID{ get; set; }
        /// <summary>
        /// 分岐元オブジェクトのリビジョン
        /// </summary>
        public long BranchParentRevision{ get; set; }
        /// <summary>
        /// 分岐先ルートオブジェクトID
        /// </summary>
        public long BranchRootObjectID { get; set; }
        /// <summary>
        /// オブジェクトの相対パス
        /// </summary>
        public string ObjectRelativePath { get; set; }

        /// <summary>
        /// このオブジェクトのタグ詳細情報
        /// </summary>
        public ObservableCollection<UseTagDetail> UseTagDetail
        {
            get { return m_UseTagDetail; }
            set { m_UseTagDetail = value; }
        }
        #endregion //プロパティ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BranchInfo()
        {
        }

        /// <summary>
        /// Copies the scalar fields from the outline. The tag list is left as it is unless
        /// isCopyClassification is true. A null objOutline throws on the first assignment.
        /// </summary>
        public BranchInfo(ObjectOutline objOutline,bool isCopyClassification = false)
        {
            this.ObjectID = objOutline.ObjectID;
            this.ObjectName = objOutline.ObjectName;
            this.ObjectType = objOutline.ObjectType;
            this.ObjectSupportModel = objOutline.ObjectSupportModel;
            this.ObjectRelativePath = objOutline.ObjectRelativePath;
            this.BranchParentObjectID = objOutline.BranchParentObjectID;
            this.BranchParentRevision = objOutline.BranchParentRevision;
            this.BranchRootObjectID = objOutline.BranchRootObjectID;
            this.AddedRevision = objOutline.AddedRevision;
            this.DeletedRevision = objOutline.DeletedRevision;
            this.DeletedFlg = objOutline.DeletedFlg;

            if (isCopyClassification)
            {
                //既存の分類情報を償却
                this.UseTagDetail = new ObservableCollection<UseTagDetail>();

                // When the outline has no tag list, this object keeps the new empty collection
                // rather than null.
                if (objOutline.UseTagDetail != null)
                {
                    UseTagDetail tag = null;
                    foreach (UseTagDetail t in objOutline.UseTagDetail)
                    {
                        // Each entry is a new UseTagDetail carrying only TagID, UpdateDate and
                        // UpdateTime, so edits to this list never reach the outline's entries.
                        tag = new UseTagDetail();
                        tag.TagID = t.TagID;
                        tag.UpdateDate = t.UpdateDate;
                        tag.UpdateTime = t.UpdateTime;
                        this.UseTagDetail.Add(tag);
                    }
                }
            }
        }


    }
}
