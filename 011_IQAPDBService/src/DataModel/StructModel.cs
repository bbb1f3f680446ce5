/*
 * Maps the Struct table, pairing a StructID with a structure name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// StructElementModel and FeatureModel hold this StructID value in columns of the same name.
    /// </summary>
    [Table("Struct")]
    public class StructModel
    {
        //-------------------------
        // 構造id
        //-------------------------
        [Column("StructID")]
        public Int64 StructID { get; set; }

        //-------------------------
        // 構造名
        //-------------------------
        [Column("StructName")]
        public string StructName { get; set; }
    }
}
