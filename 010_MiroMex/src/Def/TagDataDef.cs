/*
 * Holds the string values that object types, categories, data types and icon alignment are
 * compared against, plus fixed groups of those object types. The folder groups are two static
 * arrays: the editable one holds only "Folder", and the read-only one holds "iQ Monozukuri Folder"
 * and "ReadOnly Folder". EditableFolderTypes and ReadOnlyFolderTypes hand these arrays out, and
 * FolderTypes joins them through FolderTypesProc each time it is read.
 * APPDEF_SEARCHAREA_OBJECTTYPES exposes a separate fixed list that is built once, when the type is
 * initialized.
 */
using System.Collections.Generic;
using MiroMex.Utility;
using System.Linq;

namespace MiroMex.Def
{
    /// <summary>
    /// ObjectType定義定数クラス
    /// </summary>
    /// <remarks>ソフトから取得できるオブジェクトタイプのキー情報をプロパティに、値の規約を定義</remarks>
    public class TagDataDef
    {
        /// <summary>オブジェクトタイプ:階層エリア</summary>
        public const string APPDEF_OBJECTTYPE_FOLDER = "Folder";
        /// <summary>オブジェクトタイプ:iQ技BOXエリア</summary>
        public const string APPDEF_OBJECTTYPE_IQFOLDER = "iQ Monozukuri Folder";
        /// <summary>オブジェクトタイプ:MELSOFT Navigator</summary>
        public const string APPDEF_OBJECTTYPE_NAVIGATOR = "MELSOFT Navigator";
        /// <summary>オブジェクトタイプ:GX Works3</summary>
        public const string APPDEF_OBJECTTYPE_GXW3 = "GX Works3";
        /// <summary>オブジェクトタイプ:GX Works2</summary>
        public const string APPDEF_OBJECTTYPE_GXW2 = "GX Works2";
        /// <summary>オブジェクトタイプ:MT Developer2</summary>
        public const string APPDEF_OBJECTTYPE_MTD2 = "MT Developer2";
        /// <summary>オブジェクトタイプ:GT Designer3</summary>
        public const string APPDEF_OBJECTTYPE_GTD3 = "GT Designer3";
        /// <summary>オブジェクトタイプ:RT ToolBox2</summary>
        public const string APPDEF_OBJECTTYPE_RT2 = "RT ToolBox2";
        /// <summary>オブジェクトタイプ:FR Configurator2</summary>
        public const string APPDEF_OBJECTTYPE_FR2 = "FR Configurator2";
        /// <summary>オブジェクトタイプ:FR Configurator2(開発者モード)</summary>
        public const string APPDEF_OBJECTTYPE_FR2D = "FR Configurator2(Developer)";
        /// <summary>オブジェクトタイプ:MR Configurator2</summary>
        public const string APPDEF_OBJECTTYPE_MR2 = "MR Configurator2";
        /// <summary>オブジェクトタイプ:CW Configurator</summary>
        public const string APPDEF_OBJECTTYPE_CWC = "CW Configurator";
        /// <summary>オブジェクトタイプ:Simple Motion Module Setting</summary>
        public const string APPDEF_OBJECTTYPE_SMMS = "Simple Motion Module Setting";
        /// <summary>オブジェクトタイプ:その他</summary>
        public const string APPDEF_OBJECTTYPE_MICS = "MISC";
        /// <summary>オブジェクトタイプ:参照のみ階層エリア</summary>
        public const string APPDEF_OBJECTTYPE_READONLYFOLDER = "ReadOnly Folder";
        /// <summary>オブジェクトタイプ:フォルダ構造定義用</summary>
        public const string APPDEF_OBJECTTYPE_FOLDERFORMAT = "Folder Format";
        /// <summary>オブジェクトタイプ:GX Developer</summary>
        public const string APPDEF_OBJECTTYPE_GXD = "GX Developer";
        /// <summary>オブジェクトタイプ:RT ToolBox3</summary>
        public const string APPDEF_OBJECTTYPE_RT3 = "RT ToolBox3";
        /// <summary>RT ToolBox3のSubType</summary>
        public const string APPDEF_OBJECTSUBTYPE_RT3 = "RT3";

        /// <summary>オブジェクトカテゴリ:SUMMARY</summary>
        public const string APPDEF_CATEGORY_SUMMARY = "SUMMARY";
        /// <summary>オブジェクトカテゴリ:DETAIL</summary>
        public const string APPDEF_CATEGORY_DETAIL = "DETAIL";

        /// <summary>データタイプ:アイコン</summary>
        public const string APPDEF_DATATYPE_ICON = "ICON";
        /// <summary>データタイプ:画像</summary>
        public const string APPDEF_DATATYPE_IMAGE = "IMAGE";
        /// <summary>データタイプ:動画</summary>
        public const string APPDEF_DATATYPE_MOVIE = "MOVIE";

        /// <summary>アイコン表示方向:指定なし</summary>
        public const string APPDEF_FEATURE_ALIGN_NOT_SPECIFIED = "";
        /// <summary>アイコン表示方向:縦</summary>
        public const string APPDEF_FEATURE_ALIGN_VERTICAL = "VERTICAL";
        /// <summary>アイコン表示方向:横</summary>
        public const string APPDEF_FEATURE_ALIGN_HORIZONTAL = "HORIZONTAL";

        /// <summary>階層エリアにおけるフォルダ種別</summary>
        public static IReadOnlyCollection<string> FolderTypes => FolderTypesProc();
        /// <summary>
        /// 編集可フォルダ種別
        /// </summary>
        static IReadOnlyCollection<string> ReadOnlyCollectionFolderTypes = new string[]
        {
            APPDEF_OBJECTTYPE_FOLDER,
        };
        /// <summary>
        /// 参照のみフォルダ種別
        /// </summary>
        static IReadOnlyCollection<string> m_readOnlyFolderTypes = new string[]
        {
            APPDEF_OBJECTTYPE_IQFOLDER,
            APPDEF_OBJECTTYPE_READONLYFOLDER,
        };

        /// <summary>
        /// 検索範囲に該当するオブジェクトタイプ
        /// </summary>
        public static IReadOnlyCollection<string> APPDEF_SEARCHAREA_OBJECTTYPES
        {
            // The getter does no work of its own, so every caller receives the same collection
            // instance that the static initializer below created.
            get
            {
                return SearchAreaObjectTypes;
            }
        }
        /// <summary>
        /// Lists 15 types: both read-only folder types and every other object-type constant except
        /// MISC, "Folder" and "Folder Format". Matching against this list therefore never accepts
        /// the editable folder type. RT ToolBox3 sits beside RT ToolBox2 because ObjectTypeUtility
        /// turns an RT ToolBox2 object with SubType "RT3" into the display type "RT ToolBox3".
        /// </summary>
        static IReadOnlyCollection<string> SearchAreaObjectTypes = new string[]
        {
            APPDEF_OBJECTTYPE_IQFOLDER,
            APPDEF_OBJECTTYPE_READONLYFOLDER,
            APPDEF_OBJECTTYPE_NAVIGATOR,
            APPDEF_OBJECTTYPE_GXW3,
            APPDEF_OBJECTTYPE_GXW2,
            APPDEF_OBJECTTYPE_GXD,
            APPDEF_OBJECTTYPE_MTD2,
            APPDEF_OBJECTTYPE_GTD3,
            APPDEF_OBJECTTYPE_RT3,
            APPDEF_OBJECTTYPE_RT2,
            APPDEF_OBJECTTYPE_FR2,
            APPDEF_OBJECTTYPE_FR2D,
            APPDEF_OBJECTTYPE_MR2,
            APPDEF_OBJECTTYPE_CWC,
            APPDEF_OBJECTTYPE_SMMS,
        }.ToReadOnlyCollection();

        /// <summary>
        /// 階層エリアにおけるフォルダ種別
        /// </summary>
        /// <returns>階層エリアにおけるフォルダ種別</returns>
        static IReadOnlyCollection<string> FolderTypesProc()
        {
            // The array holds the two group collections themselves, with the editable group first,
            // so the flattened result keeps that order.
            var folderTypes = new[]
            {
                /*----------------------------------------
                編集可能フォルダ種別
                ----------------------------------------*/
                    EditableFolderTypes,
                    /*----------------------------------------
                参照のみフォルダ種別
                ---------------------------------------*/
                    ReadOnlyFolderTypes,
            };
            // SelectMany joins the groups in array order into a new collection on every call,
            // giving "Folder", "iQ Monozukuri Folder", "ReadOnly Folder". The source fields are
            // read at call time, so a change to either field shows up on the next FolderTypes
            // read.
            return folderTypes.SelectMany(x => x).ToReadOnlyCollection();
        }
        #region フォルダ種別毎ビューモード

        /// <summary>
        /// 編集可フォルダ種別を取得
        /// </summary>
        /// <returns>編集可フォルダ種別</returns>
        public static IReadOnlyCollection<string> EditableFolderTypes
        {
            // Returns the stored array rather than a copy, so FolderTypes and every other caller
            // see the same instance.
            get
            {
                // The field read here is ReadOnlyCollectionFolderTypes, which holds the single
                // editable type "Folder". ReadOnlyFolderTypes below reads m_readOnlyFolderTypes
                // instead.
                return ReadOnlyCollectionFolderTypes;
            }
        }

        /// <summary>
        /// 参照のみフォルダ種別を取得
        /// </summary>
        /// <returns>参照のみフォルダ種別</returns>
        public static IReadOnlyCollection<string> ReadOnlyFolderTypes { get { return m_readOnlyFolderTypes; } }
        #endregion
    }
}
