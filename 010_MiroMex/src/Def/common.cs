// Written both as common.X under "using MiroMex.Def;" and as X under "using MiroMex.Def.common;":
// the alias below serves the first form across this assembly.
global using common = MiroMex.Def.common;

namespace MiroMex.Def.common
{
    /// <summary>
    /// ファイル構成(ファイル種別と構成状態)
    /// </summary>
    public enum EFILECONFIG : long
    {
        NORMAL = 0,
        TEXT = 1,
        BINARY = 2,
        EFILECONFIG_NORMAL = 0,
        EFILECONFIG_ADD = 3,
        EFILECONFIG_DELETE = 4,
    }

    /// <summary>
    /// 元情報の編集状態
    /// </summary>
    public enum EORIGINALINFOSTATUS
    {
        NONE = 0,
    }

    /// <summary>
    /// SVN状態(サーバ側)
    /// </summary>
    public enum ESVNSTATUS
    {
        NORMAL = 0,
    }

    /// <summary>
    /// 復帰コード(1が成功: ErrUtility.IsSuccess)
    /// </summary>
    public enum ERETURN_CODE : uint
    {
        NORMAL = 0x00000001,
        CONVERT_OBJLIST_ERR = 0x00000002,
        OCT_EXCEPTION = 0x00000003,
    }

    /// <summary>
    /// 特徴量のデータ種別(ファイル名を値に持つ種別)
    /// </summary>
    public static class EDATA_TYPE
    {
        public const string ICON = TagDataDef.APPDEF_DATATYPE_ICON;
        public const string IMAGE = TagDataDef.APPDEF_DATATYPE_IMAGE;
        public const string MOVIE = TagDataDef.APPDEF_DATATYPE_MOVIE;
    }

    /// <summary>
    /// 特徴量の整列(タグファイル上の文字列)
    /// </summary>
    public static class EFEATURE_ALIGN
    {
        public const string VERTICAL = TagDataDef.APPDEF_FEATURE_ALIGN_VERTICAL;
        public const string HORIZONTAL = TagDataDef.APPDEF_FEATURE_ALIGN_HORIZONTAL;
    }

    /// <summary>
    /// 特徴量の整列(DB格納値)
    /// </summary>
    public enum EFEATURE_ALIGN_NO : long
    {
        UNKNOWN = 0,
        VERTICAL = 1,
        HORIZONTAL = 2,
    }

    /// <summary>
    /// 特徴量のカテゴリ
    /// </summary>
    public static class EFEATURE_CATEGOLY
    {
        public const string DETAIL = TagDataDef.APPDEF_CATEGORY_DETAIL;
    }

    /// <summary>
    /// 削除フラグ(DelFlg列の値)
    /// </summary>
    public enum EDEL_FLG
    {
        OFF = 0,
        ON = 1,
    }

    /// <summary>
    /// 子オブジェクト取得の深さ
    /// </summary>
    public enum EGET_DEPTH
    {
        TWO = 2,
    }

    /// <summary>
    /// 関連項目の種別(RelationItems.DataType列の値)
    /// </summary>
    public enum ERelationItemsType : long
    {
        CHANGE_HISTORY = 1,
        URL = 2,
        IMAGE = 3,
    }

    /// <summary>
    /// SVNサービスのキャッシュ対象(組み合わせ可)
    /// </summary>
    [System.Flags]
    public enum SvnServiceManagerCache
    {
        GetStatus = 0x01,
        GetWorkAreaFileRevision = 0x02,
        GetRepoFileRevision = 0x04,
    }

    /// <summary>
    /// KeepAlive通知データ
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class KeepAliveData
    {
    }
}
