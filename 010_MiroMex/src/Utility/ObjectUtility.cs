/*
 * Checks whether an object type string is in the folder or read-only folder type lists of
 * TagDataDef, and sorts UseTagDetail records by their parsed update date and time, then by TagID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MiroMex.Def;
using MiroMex.DataModel;

namespace MiroMex.Utility
{
    public static class ObjectUtility
    {

        public static bool IsFolder(string objectType)
        {
            return TagDataDef.FolderTypes.Any(t => t.Equals(objectType));
        }

        public static bool IsReadonlyFolders(string objectType)
        {
            return TagDataDef.ReadOnlyFolderTypes.Any(t => t.Equals(objectType));
        }

        /// <summary>
        /// This extension reads source.ObjectType, so a null source throws before any lookup is
        /// made.
        /// </summary>
        public static bool IsReadonlyFolders<T>(this T source) where T : ObjectBase, new()
        {
            return IsReadonlyFolders(source.ObjectType);
        }

        /// <summary>
        /// タグの使用場所一覧用ソートメソッド
        /// Item1より以下ソート順の参照渡し
        /// Item1 UpdateDate、UpdateTimeそれぞれソート対象
        /// Item2 未入力はDateTime.MinValue
        /// Item3 TagID
        /// </summary>
        public static IEnumerable<UseTagDetail> SortUseTagDetail(IEnumerable<UseTagDetail> source)
        {
            DateTime minDateTime = DateTime.MinValue;

            // A blank date or time part is replaced by DateTime.MinValue text, such as
            // "0001/01/01" and "0:00:00". The two parts are joined and parsed by ToDateTime, and a
            // failed parse also falls back to MinValue, so these records sort first.
            var resultList = source
                // Convert
                .Select(item => new { item, updateDate = (string.IsNullOrWhiteSpace(item.UpdateDate)) ? minDateTime.ToString("yyyy/MM/dd") : item.UpdateDate, })
                .Select(c => new { c, updateTime = (string.IsNullOrWhiteSpace(c.item.UpdateTime)) ? minDateTime.ToString("H:mm:ss") : c.item.UpdateTime, })
                .Select(c => new { c, dt = (c.c.updateDate + " " + c.updateTime).ToDateTime(), })
                .Select(c => new { data = c.c.c.item, dateTime = c.dt ?? minDateTime })
                // Sort
                .OrderBy(item => item.dateTime)
                .ThenBy(item => item.data.TagID)
                .Select(item => item.data)
                ;

            // The query is deferred, so source is read and sorted again each time the result is
            // enumerated.
            return resultList;
        }

    }
}
