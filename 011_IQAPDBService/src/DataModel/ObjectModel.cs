/*
 * Maps a full row of the Object table, the record the other tables refer to by ObjectID. Besides
 * identity, name and type, it keeps registration and tag-file timestamps as separate date and time
 * strings, file name, size and relative path, a parent object, the branch origin (parent object,
 * its revision and the root object), the revisions in which the object was added and deleted, and
 * a deletion flag. Three virtual collections reach the UseTagDetail, RelationItems and Feature
 * rows whose ObjectID equals this row's key.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// ObjectID is the single key; every dependent table here, UseTagDetail, RelationItems,
    /// Feature, FeatureDetail and ChangedNameHistories, starts its own key with an ObjectID column.
    /// Dates and times are plain strings, so no format is checked and comparisons on them are
    /// textual. ObjectOutlineModel maps the same table with fewer columns, so a column renamed here
    /// has to be renamed there as well.
    /// </summary>
    [Table("Object")]
    public class ObjectModel
    {
        //-----------------
        // オブジェクトID
        //-----------------
        [Column("ObjectID")]
        [Key]
        public Int64 ObjectID { get; set; }

        //-----------------
        // 登録日
        //-----------------
        [Column("RegistratedDate")]
        public string RegistratedDate { get; set; }

        //-----------------
        // 登録時刻
        //-----------------
        [Column("RegistratedTime")]
        public string RegistratedTime { get; set; }

        //-----------------
        // タグファイルバージョン
        //-----------------
        [Column("TagFileVersion")]
        public string TagFileVersion { get; set; }

        //-----------------
        // タグファイル作成日
        //-----------------
        [Column("TagFileCreatedDate")]
        public string TagFileCreatedDate { get; set; }

        //-----------------
        // タグファイル作成時刻
        //-----------------
        [Column("TagFileCreatedTime")]
        public string TagFileCreatedTime { get; set; }

        //-----------------
        // タグファイル更新日
        //-----------------
        [Column("TagFileModifiedDate")]
        public string TagFileModifiedDate { get; set; }

        //-----------------
        // タグファイル更新時刻
        //-----------------
        [Column("TagFileModifiedTime")]
        public string TagFileModifiedTime { get; set; }

        //-----------------
        // タグ仕様バージョン
        //-----------------
        [Column("TagSpecVersion")]
        public string TagSpecVersion { get; set; }

        //-----------------
        // 言語
        //-----------------
        [Column("Language")]
        public string Language { get; set; }

        //-----------------
        // オブジェクト名
        //-----------------
        [Column("ObjectName")]
        public string ObjectName { get; set; }

        //-----------------
        // オブジェクト種類
        //-----------------
        [Column("ObjectType")]
        public string ObjectType { get; set; }

        /// <summary>
        /// Declared const so it can serve as the Column attribute argument, which must be a
        /// compile-time constant, and so other code can name the ObjectSubType column without
        /// repeating the literal.
        /// </summary>
        public const string ColumnNameObjectSubType = "ObjectSubType";
        //-----------------
        // オブジェクト種類サブ
        //-----------------
        [Column(ColumnNameObjectSubType)]
        public string ObjectSubType { get; set; }

        //-----------------
        // オブジェクト対応機種
        //-----------------
        [Column("ObjectSupportModel")]
        public string ObjectSupportModel { get; set; }

        //-----------------
        // オブジェクトバージョン
        //-----------------
        [Column("ObjectVersion")]
        public string ObjectVersion { get; set; }

        //-----------------
        // オブジェクト作成日
        //-----------------
        [Column("ObjectCreatedDate")]
        public string ObjectCreatedDate { get; set; }

        //-----------------
        // オブジェクト作成時刻
        //-----------------
        [Column("ObjectCreatedTime")]
        public string ObjectCreatedTime { get; set; }

        //-----------------
        // オブジェクト変更日
        //-----------------
        [Column("ObjectModifiedDate")]
        public string ObjectModifiedDate { get; set; }

        //-----------------
        // オブジェクト変更時刻
        //-----------------
        [Column("ObjectModifiedTime")]
        public string ObjectModifiedTime { get; set; }

        //-----------------
        // 外部キー
        //-----------------
        public virtual ICollection<UseTagDetailModel> UseTagDetailModels { get; set; }
        /// <summary>
        /// Lists the RelationItems rows, keyed by ObjectID and SubID, whose ObjectID matches this
        /// object; virtual lets EF lazy-load the collection through a proxy.
        /// </summary>
        public virtual ICollection<RelationItemsModel> RelationItemsModels { get; set; }
        /// <summary>
        /// Lists the Feature rows with this ObjectID; each of those in turn reaches its
        /// FeatureDetail rows.
        /// </summary>
        public virtual ICollection<FeatureModel> FeatureModels { get; set; }

        //-----------------
        // オブジェクトファイル名
        //-----------------
        [Column("ObjectFileName")]
        public string ObjectFileName { get; set; }

        //-----------------
        // オブジェクトファイルサイズ
        //-----------------
        [Column("ObjectFileSize")]
        public Int64 ObjectFileSize { get; set; }

        //-----------------
        // 作成者
        //-----------------
        [Column("Creator")]
        public string Creator { get; set; }

        //-----------------
        // 備考
        //-----------------
        [Column("Remarks")]
        public string Remarks { get; set; }

        //-----------------
        // 削除フラグ
        //-----------------
        [Column("DelFlg")]
        public Int64 DelFlg { get; set; }

        //-----------------
        // 親オブジェクトID
        //-----------------
        [Column("ParentObjectID")]
        public Int64 ParentObjectID { get; set; }

        //-----------------
        // オブジェクト相対パス
        //-----------------
        [Column("ObjectRelativePath")]
        public string ObjectRelativePath { get; set; }

        //-----------------
        // ファイルコンフィグ
        //-----------------
        [Column("FileConfiguration")]
        public Int64 FileConfiguration { get; set; }

        //-----------------
        // 位置情報
        //-----------------
        [Column("Position")]
        public Int64 Position { get; set; }

        //-----------------
        // ブランチ元オブジェクトID
        //-----------------
        [Column("BranchParentObjectID")]
        public Int64 BranchParentObjectID { get; set; }

        //-----------------
        // ブランチ元オブジェクトリビジョン
        //-----------------
        [Column("BranchParentRevision")]
        public Int64 BranchParentRevision { get; set; }

        //-----------------
        // ブランチルートオブジェクトID
        //-----------------
        [Column("BranchRootObjectID")]
        public Int64 BranchRootObjectID { get; set; }

        //-----------------
        // 追加リビジョン
        //-----------------
        [Column("AddedRevision")]
        public Int64 AddedRevision { get; set; }

        //-----------------
        // 削除リビジョン
        //-----------------
        [Column("DeletedRevision")]
        public Int64 DeletedRevision { get; set; }
    }
}
