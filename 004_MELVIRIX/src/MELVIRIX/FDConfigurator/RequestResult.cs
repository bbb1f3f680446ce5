using System;

namespace MELVIRIX.FDConfigurator
{
    /// <summary>
    /// FDT実装用の結果定義
    /// </summary>
    public enum RequestResult
    {
        /// <summary>
        /// None is zero, so an unset RequestResult reads as undefined rather than success.
        /// </summary>
        None,       //!< 未定義
        Success,    //!< 正常終了
        Cancel,     //!< 処理キャンセル
        Error,      //!< 想定内のエラー
        Exception   //!< 想定外のエラー
    }
}
