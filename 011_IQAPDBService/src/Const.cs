namespace IQAPDBService
{
    /// <summary>
    /// DBサービス定数
    /// </summary>
    public class Const
    {
        /// <summary>
        /// DB接続確認の復帰値
        /// </summary>
        public enum returnDef : uint
        {
            STATUSDEF_E_SUCCESS = 0x00000001,
            /// <summary>
            /// The 0x05 top byte is shared with ReturnCode, so DB service codes can be told apart
            /// from the 0x06 server logic codes.
            /// </summary>
            STATUSDEF_DB_CHECK_ERROR = 0x05000001,
        }

        /// <summary>
        /// DBアクセス定数
        /// </summary>
        public class DBConst
        {
            /// <summary>DBアクセス結果</summary>
            public enum EDB_RESULTCD : uint
            {
                /// <summary>
                /// Equal to the other success codes (1), so results from either set can be checked
                /// the same way.
                /// </summary>
                DBRESULT_SUCCESS = 0x00000001,
            }

            /// <summary>接続プーリングの最大生存時間(既定値)</summary>
            public const uint DB_ACSES_CNCT_MSEC_TIME_DEFAULT = DBServiceDef.DBSERVICE_CONNECTIONLIFETIME_DEFAULT;
        }
    }
}
