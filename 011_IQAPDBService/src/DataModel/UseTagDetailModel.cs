/*
 * Maps a UseTagDetail row, which assigns one user-defined tag to one object and records the update
 * date and time as strings.
 */
using System;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IQAPDBService.DataModel
{
        /// <summary>
        /// ObjectID and TagID in Column Order 1 and 2 form the composite key, so a given tag
        /// appears at most once per object.
        /// </summary>
        [Table("UseTagDetail")]
        public class UseTagDetailModel
        {
            //---------------
            // オブジェクトID
            //---------------
            [Key]
            [Column(Order = 1)]
            public Int64 ObjectID { get; set; }

            //---------------
            // ユーザ定義タグID
            //---------------
            [Key]
            [Column(Order = 2)]
            public Int64 TagID { get; set; }

            //---------------
            // 更新日付
            //---------------
            [Column("UpdateDate")]
            public string UpdateDate { get; set; }

            //---------------
            // 更新時刻
            //---------------
            [Column("UpdateTime")]
            public string UpdateTime { get; set; }
        }
}
