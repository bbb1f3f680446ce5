/*
 * Maps a StructElement row, one named, typed element with a unit and comment that belongs to a
 * structure identified by StructID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// StructElementID is the key that FeatureDetailModel stores to point at an element; StructID
    /// is a plain Int64 column with no navigation declared back to StructModel.
    /// </summary>
    [Table("StructElement")]
    public class StructElementModel
    {
        //-------------------------
        // 構造要素ID
        //-------------------------
        [Key]
        [Column("StructElementID")]
        public Int64 StructElementID { get; set; }

        //-------------------------
        // 要素名称
        //-------------------------
        [Column("ElementName")]
        public string ElementName { get; set; }

        //-------------------------
        // データ型
        //-------------------------
        [Column("DataType")]
        public string DataType { get; set; }

        //-------------------------
        // 単位
        //-------------------------
        [Column("Unit")]
        public string Unit { get; set; }

        //-------------------------
        // コメント
        //-------------------------
        [Column("Comment")]
        public string Comment { get; set; }

        //-------------------------
        // 構造id
        //-------------------------
        [Column("StructID")]
        public Int64 StructID { get; set; }
    }
}
