/*
 * Maps a reduced view of the Object table: identity, name and type fields, the deletion flag,
 * modification and registration timestamps, file name, size and path, parent and branch fields,
 * and the added and deleted revisions, but not the tag-file, language, version, creator or remarks
 * columns that ObjectModel also maps. Queries through this type read only these columns. Its one
 * navigation reaches the object's UseTagDetail rows, so tag assignments load without the Feature
 * or RelationItems links.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// Same table name as ObjectModel, resolved to fenrevia.Object by ObjectOutlineContext. Each
    /// Column name must match ObjectModel's exactly, since both read the same physical columns, and
    /// ObjectID is again the only key. The two types sit in separate contexts, ObjectOutlineContext
    /// and ObjectContext, so each context sees a single mapping of the table.
    /// </summary>
    [Table("Object")]
    public class ObjectOutlineModel
    {
        //-----------------
        // オブジェクトID
        //-----------------
        [Key]
        [Column("ObjectID")]
        public Int64 ObjectID { get; set; }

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

        //-----------------
        // オブジェクト種類サブ
        //-----------------
        [Column("ObjectSubType")]
        public string ObjectSubType { get; set; }

        //-----------------
        // オブジェクト対応機種
        //-----------------
        [Column("ObjectSupportModel")]
        public string ObjectSupportModel { get; set; }

        //-----------------
        // 削除フラグ
        //-----------------
        [Column("DelFlg")]
        public Int64 DelFlg { get; set; }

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
