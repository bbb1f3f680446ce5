/*
 * Maps a UserDefinedTag row: a tag ID, a name, a colour split into red, green and blue Int32
 * components, and a deletion flag.
 */
using System;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// TagID is the key that UseTagDetailModel refers to through its own TagID column; DelFlg here
    /// is Int32, while the Object table's DelFlg is mapped as Int64.
    /// </summary>
    [Table("UserDefinedTag")]
    public class UserDefinedTagModel
    {
        //----------------
        // ユーザ定義タグID
        //----------------
        [Column("TagID")]
        [Key]
        public Int64 TagID { get; set; }

        //----------------
        // タグ名称
        //----------------
        [Column("TagName")]
        public string TagName { get; set; }

        //----------------
        // タグ色赤
        //----------------
        [Column("TagColor_R")]
        public Int32 TagColor_R { get; set; }

        //----------------
        // タグ色緑
        //----------------
        [Column("TagColor_G")]
        public Int32 TagColor_G { get; set; }

        //----------------
        // タグ色青
        //----------------
        [Column("TagColor_B")]
        public Int32 TagColor_B { get; set; }

        //----------------
        // 削除フラグ
        //----------------
        [Column("DelFlg")]
        public Int32 DelFlg { get; set; }
    }
}
