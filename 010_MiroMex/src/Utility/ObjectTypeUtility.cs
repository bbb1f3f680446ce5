/*
 * Translates between a stored ObjectType and SubType pair and the single object type shown to
 * users, using two tables that mirror each other. Only the pair ("RT ToolBox2", "RT3") and the
 * display type "RT ToolBox3" are translated; any other input passes through as itself.
 */
using MiroMex.Def;
using System;
using System.Collections.Generic;

namespace MiroMex.Utility
{
    /// <summary>
    /// オブジェクトタイプのユーティリティクラス
    /// </summary>
    public static class ObjectTypeUtility
    {
        /// <summary>
        /// ObjectTypeからDisplayObjectTypeに変換するテーブル(RT3対応、変換しない場合はここにデータ入れない)
        /// </summary>
        static readonly IReadOnlyDictionary<Tuple<string, string>, string> ConvertToDisplayObjectTypeTable = new Dictionary<Tuple<string, string>, string>
        {
            { Tuple.Create(TagDataDef.APPDEF_OBJECTTYPE_RT2, TagDataDef.APPDEF_OBJECTSUBTYPE_RT3), TagDataDef.APPDEF_OBJECTTYPE_RT3 }
        }.ToReadOnly();

        /// <summary>
        /// DisplayObjectTypeから(ObjectType, SubType)に変換するテーブル(RT3対応、変換しない場合はここにデータ入れない)
        /// </summary>
        static readonly IReadOnlyDictionary<string, Tuple<string, string>> ConvertFromDisplayObjectTypeTable = new Dictionary<string, Tuple<string, string>>
        {
            { TagDataDef.APPDEF_OBJECTTYPE_RT3, Tuple.Create(TagDataDef.APPDEF_OBJECTTYPE_RT2, TagDataDef.APPDEF_OBJECTSUBTYPE_RT3) }
        }.ToReadOnly();

        /// <summary>
        /// (ObjectType, SubType)から表示上のObjectTypeに変換を行う
        /// </summary>
        /// <param name="objectType">ObjectType</param>
        /// <param name="objectSubType">SubType</param>
        /// <returns>表示上のオブジェクトタイプ</returns>
        public static string ConvertToDisplayObjectType(string objectType, string objectSubType)
        {
            // Tuple equality compares the two strings by value, so a freshly created key finds the
            // table entry. For example, ("RT ToolBox2", "RT3") gives "RT ToolBox3", while ("RT
            // ToolBox2", "") falls back to "RT ToolBox2".
            var key = Tuple.Create(objectType, objectSubType);
            return ConvertToDisplayObjectTypeTable.GetValueOrDefault(key, objectType);
        }

        /// <summary>
        /// 表示上のObjectTypeから(ObjectType, SubType)に変換を行う
        /// </summary>
        /// <param name="displayObjectType">表示上のObjectType</param>
        /// <returns>(ObjectType, SubType)</returns>
        public static Tuple<string, string> ConvertFromDisplayObjectType(string displayObjectType)
        {
            // The fallback pairs the input with an empty SubType, so "GX Works3" becomes ("GX
            // Works3", ""), whereas "RT ToolBox3" becomes ("RT ToolBox2", "RT3").
            return ConvertFromDisplayObjectTypeTable.GetValueOrDefault(displayObjectType, Tuple.Create(displayObjectType, string.Empty));
        }
    }
}
