/*
 * Maps a FeatureDetail row, extra data attached to one feature, holding a file path, image bytes
 * or text data plus a link to a structure element.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// The three-part key ObjectID, SubID, FeatureDetailID is ordered by Column Order, which EF
    /// needs for composite keys; ObjectID and SubID match FeatureModel's key, and StructElementID
    /// holds the key of the StructElement row reachable through the virtual StructElementModel
    /// navigation.
    /// </summary>
    [Table("FeatureDetail")]
    public class FeatureDetailModel
    {
        //-------------------------
        // オブジェクトID
        //-------------------------
        [Key]
        [Column("ObjectID", Order = 1)]
        public Int64 ObjectID { get; set; }

        //-------------------------
        // サブID
        //-------------------------
        [Key]
        [Column("SubID", Order = 2)]
        public Int64 SubID { get; set; }

        //-------------------------
        // 特徴補助情報ID
        //-------------------------
        [Key]
        [Column("FeatureDetailID", Order = 3)]
        public Int64 FeatureDetailID { get; set; }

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
        // 構造要素id
        //-------------------------
        [Column("StructElementID")]
        public Int64 StructElementID { get; set; }

        //-------------------------
        // データ
        //-------------------------
        [Column("Data")]
        public string Data { get; set; }

        //-------------------------
        // 外部キー
        //-------------------------
        public virtual StructElementModel StructElementModel { get; set; }
    }
}
