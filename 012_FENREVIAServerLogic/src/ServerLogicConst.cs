using MiroMex.Def;
using MiroMex.Def.common;

namespace FENREVIAServerLogic
{
    /// <summary>
    /// 機能の結果コード（成功は1: ErrUtility.IsSuccess）
    /// </summary>
    public enum EFUNCTION_RESULT : uint
    {
        /// <summary>
        /// Server logic codes all start with 0x06 and use a separate low range per enum: 0x0600000x
        /// here, then 0x060001xx, 0x060002xx and 0x060003xx.
        /// </summary>
        FUNCTION_OK = 0x00000001,
        FUNCTION_REVIEW_SYSTEM_ERROR = 0x06000001,
        FUNCTION_REVIEW_DATA_BROKEN = 0x06000002,
        FUNCTION_TAGREVIEW_OBJECT_DELETED_MODIFIED = 0x06000003,
        FUNCTION_TAGREVIEW_TAG_DELETED_MODIFIED = 0x06000004,
        FUNCTION_TAGREVIEW_REGISTER_SAME_TAG = 0x06000005,
        FUNCTION_TAGREVIEW_TAGS_OVER_ONE_HUNDRED = 0x06000006,
    }

    /// <summary>
    /// 処理の結果コード（成功は1、タグパーサとマイグレーションの結果はそれぞれの値のまま）
    /// </summary>
    public enum EnReturnCode : uint
    {
        /// <summary>
        /// This enum mixes three families. Its own errors are 0x060001xx, and migration and tag
        /// parser results keep their native values.
        /// </summary>
        RETURN_SUCCESS = 0x00000001,
        RETURN_ERROR_UNEXPECTED = 0x06000101,
        RETURN_ERROR_POSTGRE_SQL_EXCEPTION = 0x06000102,
        RETURN_ERROR_TAG_INPUT = 0x06000103,
        RETURN_ERROR_MIGRATION_NOT_EXECUTED = 0x06000104,
        RETURN_ERROR_SAME_OBJECT = 0x06000106,
        RETURN_ERROR_OVER_TOTAL_OBJECT_COUNT = 0x06000107,

        // MAPDBMigrator.MigrateDBの結果
        RETURN_MIGRATION_OK = 0x0500000B,
        /// <summary>
        /// ServerLogicManager treats these two results as the DB being at another version. It moves
        /// on to the next migration target instead of failing.
        /// </summary>
        RETURN_MIGRATION_DB_RANGE_UPPER = 0x0500000D,
        RETURN_MIGRATION_DB_RANGE = 0x0500000E,

        // タグパーサ（TagParserCliDll.TAGPARSER_RESULT）の結果
        RETURN_TAG_SUCCESS = 0xF30AE000,
        /// <summary>
        /// Tag parser codes keep the parser's own values. The tag file reader compares Read results
        /// against the same success value.
        /// </summary>
        RETURN_TAG_ERROR_FILE_NOT_EXIST_SECTION = 0xF30AE002,
    }

    /// <summary>
    /// タグファイル書き込み種別（CreateTagParserPartInfo: 0 追加情報部のみ、1 オブジェクト情報部と追加情報部）
    /// </summary>
    public enum EnRevision : uint
    {
        RESERVED0 = 0,
    }

    /// <summary>
    /// タグファイル書き込み用定数
    /// </summary>
    public static class FENREVIAConstant
    {
        public const string TAGINFO_COMMENT_BLANK = "";
        public const string TAGPARTINFO_SECTIONCOMMENT_BLANK = "";
        public const string TAGPARTINFO_PARTCOMMENT_BLANK = "";
    }
}

namespace FENREVIAServerLogic.ServerConst
{
    /// <summary>
    /// サーバロジック定数（DB格納値はIQAPDBServiceへの保存時と同じ値）
    /// </summary>
    public class ServerConst
    {
        /// <summary>ロジックの結果コード</summary>
        public enum LOGIC_RESULTCD : uint
        {
            DATA_ACCESS_FAILED = 0x06000201,
            INPUT_PARAM_ILLEGALL = 0x06000202,
            OBJECT_LEVEL_OVER = 0x06000203,
            CHECK_RENAMED_FAILED = 0x06000204,
            RENAME_FAILED = 0x06000205,
            GET_RENAMED_FOLDER_NAME_FAILED = 0x06000206,
            FOLDER_ACCESS_FAILED = 0x06000207,
        }

        /// <summary>関連項目の種別（RelationItems.DataType）</summary>
        public enum RELATIONDATATYPE : long
        {
            /// <summary>
            /// OUTLINE reuses CHANGE_HISTORY's value 1, so rows stored as change history are read
            /// back as outlines.
            /// </summary>
            OUTLINE = (long)ERelationItemsType.CHANGE_HISTORY,
            URL = (long)ERelationItemsType.URL,
            IMAGE = (long)ERelationItemsType.IMAGE,
        }

        /// <summary>特徴量の整列（Feature.Align）</summary>
        public enum FEATUREALIGN : long
        {
            /// <summary>
            /// Taken from EFEATURE_ALIGN_NO so the stored codes have one source. UNKNOWN has no
            /// member here and falls to the default branch when read.
            /// </summary>
            VERTICAL = (long)EFEATURE_ALIGN_NO.VERTICAL,
            HORIZONTAL = (long)EFEATURE_ALIGN_NO.HORIZONTAL,
        }

        /// <summary>特徴量の整列（タグファイル上の文字列）</summary>
        public static class FEATUREALIGNSTRUCT
        {
            public const string VERTICAL = TagDataDef.APPDEF_FEATURE_ALIGN_VERTICAL;
            public const string HORIZONTAL = TagDataDef.APPDEF_FEATURE_ALIGN_HORIZONTAL;
        }

        /// <summary>
        /// These strings come from TagDataDef, the same source as EFEATURE_CATEGOLY and EDATA_TYPE,
        /// so comparisons against either set agree.
        /// </summary>
        public const string CATEGORYSUMMARY = TagDataDef.APPDEF_CATEGORY_SUMMARY;
        public const string CATEGORYDETAIL = TagDataDef.APPDEF_CATEGORY_DETAIL;
        public const string FEATUREICON = TagDataDef.APPDEF_DATATYPE_ICON;
        public const string FEATUREIMAGE = TagDataDef.APPDEF_DATATYPE_IMAGE;
        public const string FEATUREMOVIE = TagDataDef.APPDEF_DATATYPE_MOVIE;
    }
}

namespace FENREVIAServerLogic.DataModel
{
    /// <summary>
    /// サーバロジック定義
    /// </summary>
    public static class Def
    {
        public static class def
        {
            /// <summary>DBアクセスの結果コード</summary>
            public enum DATABASE_RESULT_CODE : uint
            {
                /// <summary>
                /// The two enums here share the 0x060003xx range without overlapping, so their
                /// codes can travel in the same result code.
                /// </summary>
                CANNOT_ACCESS_TO_DATABASE = 0x06000301,
            }

            /// <summary>サーバロジックの結果コード</summary>
            public enum SERVERLOGIC_RESULT_CODE : uint
            {
                ILLEGAL_ARGUMENT = 0x06000302,
                SERVER_RESULT_ERROR = 0x06000303,
            }
        }
    }
}
