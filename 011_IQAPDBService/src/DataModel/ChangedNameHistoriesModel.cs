/*
 * Maps one ChangedNameHistories row, recording an object's name before and after a change at a
 * given revision.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
    /// <summary>
    /// ObjectID and Revision form the composite key in that Order, so an object has at most one row
    /// per revision; DatabaseGeneratedOption.None means the caller supplies both. Names over 256
    /// characters fail EF validation on save.
    /// </summary>
    [Table("ChangedNameHistories")]
    public class ChangedNameHistoriesModel
    {
        //--------------------
        // 変更履歴のID
        //--------------------
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        [Column("ObjectID", Order = 1)]
        public Int64 ObjectID { get; set; }

        //--------------------
        // 変更時点(指定系列でのリビジョン)
        //--------------------
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        [Column("Revision", Order = 2)]
        public Int64 Revision { get; set; }

        //--------------------
        // 変更前の名称
        //--------------------
        [Column("BeforeChangeName")]
        [MaxLength(256)]
        public string BeforeChangeName { get; set; }

        //--------------------
        // 変更後の名称
        //--------------------
        [Column("AfterChangeName")]
        [MaxLength(256)]
        public string AfterChangeName { get; set; }
    }
}
