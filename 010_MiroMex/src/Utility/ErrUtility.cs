namespace MiroMex.Utility
{
    /// <summary>
    /// ERR用
    /// </summary>
    public static class ErrUtility
    {
        /// <summary>
        /// 成功判定
        /// </summary>
        /// <param name="value">ERR戻り</param>
        /// <returns>成功の場合true</returns>
        /// <remarks>
        /// 0x00000001(1)は、Err.ReadCodeの戻り値を参照
        /// </remarks>
        public static bool IsSuccess(uint value)
        {
            // Only the exact value 1 counts as success. Zero and every other code are failures.
            return (1u.Equals(value));
        }
    }
}
