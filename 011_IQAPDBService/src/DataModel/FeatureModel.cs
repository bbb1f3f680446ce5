/*
 * Maps a Feature row: one named, categorized value of an object, identified by ObjectID plus
 * SubID, carried as text Data with its DataType and Unit, or as a file path or image bytes, and
 * owning any number of FeatureDetail rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// Column Order 1 and 2 fix the order of the composite key ObjectID, SubID, which EF requires
    /// when a key has several parts. FeatureDetailModel carries the same two key columns, tying its
    /// rows to a feature; the virtual collection lets EF lazy-load them. StructID uses the same
    /// column name as StructModel and StructElementModel.
    /// </summary>
    [Table("Feature")]
    public class FeatureModel
    {
        //-------------------------
        // オブジェクトID
        //-------------------------
        [Column("ObjectID", Order = 1)]
        [Key]
        public Int64 ObjectID { get; set; }

        //-------------------------
        // サブID
        //-------------------------
        [Column("SubID", Order = 2)]
        [Key]
        public Int64 SubID { get; set; }

        //-------------------------
        // 特徴の名称
        //-------------------------
        [Column("FeatureName")]
        public string FeatureName { get; set; }

        //-------------------------
        // カテゴリ
        //-------------------------
        [Column("Category")]
        public string Category { get; set; }

        //-------------------------
        // データ型
        //-------------------------
        [Column("DataType")]
        public string DataType { get; set; }

        //-------------------------
        // データ
        //-------------------------
        [Column("Data")]
        public string Data { get; set; }

        //-------------------------
        // 単位
        //-------------------------
        [Column("Unit")]
        public string Unit { get; set; }

        //-------------------------
        // 表示位置調整フラグ
        //-------------------------
        [Column("Align")]
        public Int64 Align { get; set; }

        //-------------------------
        // ファイルパス
        //-------------------------
        [Column("FilePath")]
        public string FilePath { get; set; }

        //-------------------------
        // 画像バイナリ
        //-------------------------
        [Column("ImageData")]
        public byte[] ImageData { get; set; }

        //-------------------------
        // コメント
        //-------------------------
        [Column("Comment")]
        public string Comment { get; set; }

        //-------------------------
        // 構造ID
        //-------------------------
        [Column("StructID")]
        public Int64 StructID { get; set; }

        //-------------------------
        // 外部キー
        //-------------------------
        public virtual ICollection<FeatureDetailModel> FeatureDetailModels { get; set; }
    }
}
