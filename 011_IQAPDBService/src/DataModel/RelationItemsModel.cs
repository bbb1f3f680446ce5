/*
 * Maps a RelationItems row, an item attached to an object that carries an Int64 data type code
 * together with text data, a file path, image bytes and a comment.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    [Table("RelationItems")]
    public class RelationItemsModel
    {
        /// <summary>
        /// Column Order without a name keeps the property name as the column name; Orders 1 and 2
        /// set the composite key to ObjectID then SubID.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        //---------------
        // オブジェクトID
        //---------------
        public Int64 ObjectID { get; set; }

        [Key]
        [Column(Order = 2)]
        //---------------
        // サブID
        //---------------
        public Int64 SubID { get; set; }

        //---------------
        // データタイプ
        //---------------
        [Column("DataType")]
        public Int64 DataType { get; set; }

        //---------------
        // データ
        //---------------
        [Column("Data")]
        public string Data { get; set; }

        //---------------
        // ファイルパス
        //---------------
        [Column("FilePath")]
        public string FilePath { get; set; }

     
        //---------------
        // 画像バイナリ
        //---------------
        [Column("ImageData")]
        public byte[] ImageData { get; set; }

        //---------------
        // コメント
        //---------------
        [Column("Comment")]
        public string Comment { get; set; }
    }
}
