namespace MiroMex.CommonDefine
{
    /// <summary>
    /// DBリポジトリの復帰コード(成功は0x01)
    /// </summary>
    public static class RETURN_CODE
    {
        /// <summary>
        /// These codes sit beside success 0x01, which this class does not declare.
        /// </summary>
        public const uint DB_EXCEPTION_ERROR = 0x02;
        public const uint DB_ARGUMENT_ERROR = 0x03;
    }
}
